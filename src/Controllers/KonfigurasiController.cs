/*
 * Lets a signed-in user view and save the stored credential record. GET Credential loads the
 * current record and shows it. On error it still renders the form, with an empty record and the
 * error text in ViewBag. POST Credential checks whether a record exists to choose between update
 * and insert, then saves the posted model. It leaves a success or failure message in session and
 * always redirects to GET Credential, which shows that message through sessionInit.
 */
using CoreEntities.DTO;
using CoreEntities.Model;
using CoreRepositories.Interfacases;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace SatuSehatUI.Controllers
{
    [Authorize]
    public class KonfigurasiController : BaseController
    {
        private readonly ILogger<KonfigurasiController> logger;
        private ICoreService coreService;
        private ISatuSehatResourcesService satuSehatResourcesService;
        private readonly IOptions<SatuSehatSettingUISettings> setting;

        public KonfigurasiController(ILogger<KonfigurasiController> logger, ICoreService coreService, ISatuSehatResourcesService satuSehatResourcesService, IOptions<SatuSehatSettingUISettings> setting) : base(setting)
        {
            this.logger = logger;
            this.coreService = coreService;
            this.satuSehatResourcesService = satuSehatResourcesService;
            this.setting = setting;
        }

        [HttpGet]
        public async Task<IActionResult> Credential()
        {
            try
            {
                sessionInit();
                SatuSehatCredential credential = await coreService.GetCredentialSatuSehat(true);

                return View(credential);
            }
            catch (ArgumentException ex)
            {
                // Set after sessionInit, so this text replaces any message taken from session.
                ViewBag.responseMessage = "Get Error : " + ex.Message;
                // Argument errors are logged as warnings and all others as errors; both render the
                // same empty form.
                logger.LogWarning(ex, "[Satu Sehat] [Konfigurasi] Get Exception Error : " + ex.Message);
                return View(new SatuSehatCredential());
            }
            catch (System.Exception ex)
            {
                ViewBag.responseMessage = "Get Error : " + ex.Message;
                logger.LogError(ex, "[Satu Sehat] [Konfigurasi] Get Exception Error : " + ex.Message);
                return View(new SatuSehatCredential());
            }
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Credential(SatuSehatCredential model)
        {
            try
            {
                // A missing record means this is the first save: the environment is forced to
                // PRODUCTION and isEdit becomes false, so the service inserts instead of updating.
                bool isEdit = true;
                SatuSehatCredential credential = await coreService.GetCredentialSatuSehat(true);
                if (credential == null)
                {
                    model.Environment = "PRODUCTION";
                    isEdit = false;
                }

                // The service's boolean result picks the message, which the user sees after the
                // redirect below.
                if (await coreService.SaveCredentialSatuSehat(model, isEdit))
                {
                    HttpContext.Session.SetString("responseMessage", "Credential Berhasil Disimpan");
                }
                else
                {
                    HttpContext.Session.SetString("responseMessage", "Credential Gagal Disimpan");
                }
            }
            catch (ArgumentException ex)
            {
                logger.LogWarning(ex, "[Satu Sehat] Kirim Lokasi Get Exception Error : " + ex.Message);
                HttpContext.Session.SetString("responseMessage", "Credential Gagal Disimpan " + ex.Message);
            }
            catch (System.Exception ex)
            {
                logger.LogError(ex, "[Satu Sehat] Kirim Lokasi Get Exception Error : " + ex.Message);
                HttpContext.Session.SetString("responseMessage", "Credential Gagal Disimpan " + ex.Message);
            }

            // Redirects after the post in every case, exceptions included, so reloading the page
            // does not resubmit the form.
            return RedirectToAction("Credential", "Konfigurasi");
        }
    }
}
