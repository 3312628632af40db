/*
 * Serves the home page for signed-in users. Index runs the base sessionInit so any session message
 * reaches the view. It then loads the list of log entries from the service and passes it to the
 * page as its model.
 */
using CoreEntities.Model;
using CoreRepositories.Interfacases;
using CoreRepositories.Services;
using SatuSehatUI.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using CoreEntities.DTO;

namespace SatuSehatUI.Controllers
{
    /// <summary>
    /// Requests without a signed-in user are turned away by authorization before any action here
    /// runs.
    /// </summary>
    [Authorize]
    public class HomeController : BaseController
    {
        private readonly ILogger<HomeController> logger;
        private ISatuSehatService satuSehatService;
        private ISatuSehatResourcesService satuSehatResourcesService;

        private readonly IOptions<SatuSehatSettingUISettings> setting;

        public HomeController(IOptions<SatuSehatSettingUISettings> setting, ILogger<HomeController> logger, ISatuSehatService _satuSehatService, ISatuSehatResourcesService _satuSehatResourcesService) : base(setting)
        {
            this.logger = logger;
            satuSehatService = _satuSehatService;
            satuSehatResourcesService = _satuSehatResourcesService;
            this.setting = setting;
        }

        public async Task<IActionResult> Index()
        {
            sessionInit();

            // Awaited before rendering; an exception from the service is not caught in this
            // action.
            List<SatuSehatLog> satuSehatLog = await satuSehatService.GetListSatuSehatLog();
            return View(satuSehatLog);
        }
    }
}
