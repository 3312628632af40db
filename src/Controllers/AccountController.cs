/*
 * Handles sign-in and sign-out for the UI through a claims scheme named "MyAuthScheme". The GET
 * Login prepares the page through the base class's sessionInit, which moves any pending session
 * message into the view. The POST Login checks the form and asks the account service to verify the
 * credentials. On any failure it stores a message in session and redirects back to GET Login,
 * which shows that message once. On success it builds a claims identity, signs it in and redirects
 * to the home page, and Logout signs out of the same scheme.
 */
using CoreEntities.DTO;
using CoreEntities.Model;
using CoreRepositories.Interfacases;
using CoreRepositories.Services;
using SatuSehatUI.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.Extensions.Options;

namespace SatuSehatUI.Controllers
{
    public class AccountController : BaseController
    {
        private readonly ILogger<AccountController> logger;
        private readonly IHttpContextAccessor httpContextAccessor;
        private IAccountService accountService;
        private readonly IOptions<SatuSehatSettingUISettings> setting;

        public AccountController(IOptions<SatuSehatSettingUISettings> setting, ILogger<AccountController> logger, IAccountService accountService, IHttpContextAccessor httpContextAccessor) : base(setting)
        {
            this.logger = logger;
            this.accountService = accountService;
            this.httpContextAccessor = httpContextAccessor;
            this.setting = setting;
        }
        public async Task<IActionResult> Login()
        {
            sessionInit();
            ViewBag.LoginAppName = setting.Value.LoginAppName;
            ViewBag.IsLoginPage = true;
            return View();
        }

        [HttpPost]
        [AllowAnonymous]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Login(UserV2 model)
        {
            try
            {
                // Starts true and is cleared by the first failing check, so only one message is
                // stored per attempt; an empty username wins over an empty password.
                bool isValidLogin = true;
                if (string.IsNullOrEmpty(model.UserName))
                {
                    isValidLogin = false;
                    HttpContext.Session.SetString("responseMessage", "Username Wajib Diisi");
                }
                else if (string.IsNullOrEmpty(model.Pass))
                {
                    isValidLogin = false;
                    HttpContext.Session.SetString("responseMessage", "Password Wajib Diisi");
                }

                // The service is called only when both fields were given, so the required-field
                // message above is kept.
                var user = isValidLogin ? await accountService.LoginUserV2(model.UserName, model.Pass, true) : null;

                // A null result from the service is reported as a wrong username or password.
                if (isValidLogin && user == null)
                {
                    isValidLogin = false;
                    HttpContext.Session.SetString("responseMessage", "Username / Password Salah");
                }

                if (!isValidLogin)
                {
                    // The redirect drops the typed values; only the message survives, through
                    // session.
                    return RedirectToAction("Login", "Account");
                }

                // user is non-null here, because every path that leaves it null also clears
                // isValidLogin and returns above.
                var claims = new List<Claim>
                {
                    new Claim(ClaimTypes.NameIdentifier, user.Id.ToString()),
                    new Claim("UserBy", user.UserName),
                    new Claim("NakesNik", user.Nik)
                };

                // A non-empty authentication type makes the identity count as authenticated, and
                // it matches the scheme name used by SignInAsync and SignOutAsync.
                var claimsIdentity = new ClaimsIdentity(claims, "MyAuthScheme");

                await httpContextAccessor.HttpContext.SignInAsync("MyAuthScheme", new ClaimsPrincipal(claimsIdentity), new AuthenticationProperties());
                return RedirectToAction("Index", "Home");
            }
            catch (ArgumentException ex)
            {
                // Errors are not rethrown; the text goes to session so the redirected login page
                // displays it.
                HttpContext.Session.SetString("responseMessage", "Gagal, " + ex.Message);
                return RedirectToAction("Login", "Account");
            }
            catch (System.Exception ex)
            {
                HttpContext.Session.SetString("responseMessage", "Gagal," + ex.Message);
                return RedirectToAction("Login", "Account");
            }
        }

        public async Task<ActionResult> Logout()
        {
            // Signs out of the same scheme used at login, then returns to the login page.
            await httpContextAccessor.HttpContext.SignOutAsync("MyAuthScheme");
            return RedirectToAction("Login", "Account");
        }
    }
}
