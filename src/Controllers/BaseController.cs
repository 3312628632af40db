/*
 * Gives derived controllers shared setup to call at the start of an action. It copies the current
 * route's controller and action names and the configured login app name into ViewBag. It also
 * hands over any message that an earlier request left in session.
 */
using CoreEntities.DTO;
using CoreEntities.Model;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Options;

namespace SatuSehatUI.Controllers
{
    public class BaseController : Controller
    {
        private readonly IOptions<SatuSehatSettingUISettings> setting;
        public BaseController(IOptions<SatuSehatSettingUISettings> setting)
        {
            this.setting = setting;
        }

        public void sessionInit()
        {
            ViewBag.ControllerName = ControllerContext.RouteData.Values["controller"].ToString();
            ViewBag.Method = ControllerContext.RouteData.Values["action"].ToString();

            ViewBag.LoginAppName = setting.Value.LoginAppName;

            ViewBag.responseMessage = string.Empty;
            // The message is blanked after reading, so it shows on one page only; an empty string,
            // not removal, marks it as read.
            if (HttpContext.Session.GetString("responseMessage") != null)
            {
                ViewBag.responseMessage = HttpContext.Session.GetString("responseMessage");
                HttpContext.Session.SetString("responseMessage", string.Empty);
            }
        }
    }
}
