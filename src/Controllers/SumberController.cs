/*
 * Lists local source records for the Satu Sehat pages and sends the rows a user picks to the
 * resource-sending service, for authenticated users only. Each GET list action calls sessionInit,
 * loads rooms or drug cases from satuSehatService or coreService, and renders a view. The send
 * actions read the caller's "UserBy" claim, and also "NakesNik" for drug request, statement and
 * dispense. They either call SendRoomLocation directly or create one Hangfire job per selected
 * item. They then write a result text to the session key "responseMessage" and redirect to the
 * list action they belong to.
 */
using CoreEntities.DTO;
using CoreEntities.Model;
using CoreRepositories.Interfacases;
using Hangfire;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using SatuSehatUI.Extension;
using SatuSehatUI.Models;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace SatuSehatUI.Controllers
{
    /// <summary>
    /// Every action needs an authenticated user, because the send actions read claims from
    /// HttpContext.User and would find none for an anonymous caller.
    /// </summary>
    [Authorize]
    public class SumberController : BaseController
    {
        private readonly ILogger<SumberController> logger;
        private readonly IHttpContextAccessor httpContextAccessor;
        private ISatuSehatService satuSehatService;
        private ISatuSehatResourcesService satuSehatResourcesService;

        private ICoreService coreService;

        /// <summary>
        /// Hangfire client for the bulk actions. Jobs created through it name
        /// ISatuSehatResourcesService as a type, so Hangfire's job activator resolves the instance
        /// when the job runs; the injected satuSehatResourcesService field is not the object that
        /// runs them.
        /// </summary>
        private readonly IBackgroundJobClient backgroundJobClient;

        private readonly IRecurringJobManager recurringJob;
        /// <summary>
        /// The same options object is also handed to BaseController through the base(setting) call.
        /// </summary>
        private readonly IOptions<SatuSehatSettingUISettings> setting;

        /// <summary>
        /// All dependencies come from ASP.NET Core dependency injection.
        /// </summary>
        public SumberController(ILogger<SumberController> logger, ISatuSehatService satuSehatService, ISatuSehatResourcesService satuSehatResourcesService, ICoreService coreService, IBackgroundJobClient _backgroundJobClient, IRecurringJobManager recurringJob, IOptions<SatuSehatSettingUISettings> setting, IHttpContextAccessor httpContextAccessor) : base(setting)
        {
            this.logger = logger;
            this.satuSehatService = satuSehatService;
            this.satuSehatResourcesService = satuSehatResourcesService;
            this.coreService = coreService;
            this.backgroundJobClient = _backgroundJobClient;
            this.recurringJob = recurringJob;
            this.setting = setting;
            this.httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Room list page, the target of every redirect in the location send actions.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> Lokasi()
        {
            sessionInit();
            var ruangan = await satuSehatService.GetListRuangan();
            return View(ruangan);
        }

        /// <summary>
        /// Sends one room location in the request itself, via GET. The bool result becomes a
        /// success or failure message in the session, and any exception becomes the failure text
        /// with its message appended.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> KirimLokasi(string activityClass)
        {
            try
            {
                // FirstOrDefault returns null when the user has no "UserBy" claim. Reading .Value
                // then throws NullReferenceException, which the general catch turns into the
                // failure message.
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(i => i.Type == "UserBy").FirstOrDefault().Value;
                var res = await satuSehatResourcesService.SendRoomLocation(activityClass, createBy);

                if (res)
                {
                    HttpContext.Session.SetString("responseMessage", "Lokasi Berhasil Didaftarkan");
                }
                else
                {
                    HttpContext.Session.SetString("responseMessage", "Lokasi Gagal Didaftarkan");
                }

                return RedirectToAction("Lokasi", "Sumber");
            }
            catch (ArgumentException ex)
            {
                HttpContext.Session.SetString("responseMessage", "Lokasi Gagal Didaftarkan " + ex.Message);
                return RedirectToAction("Lokasi", "Sumber");
            }
            catch (Exception ex)
            {
                HttpContext.Session.SetString("responseMessage", "Lokasi Gagal Didaftarkan " + ex.Message);
                return RedirectToAction("Lokasi", "Sumber");
            }
        }

        /// <summary>
        /// Bulk version of KirimLokasi. Each posted string is an activity class. Jobs are enqueued
        /// to run as soon as a worker is free, with no stagger, unlike the pharmacy actions below.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> KirimLokasiPost(string[] payload)
        {
            try
            {
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(i => i.Type == "UserBy").FirstOrDefault().Value;

                // An empty selection is rejected through ArgumentException, so it goes to the
                // warning branch and creates no jobs.
                if (payload.Length == 0)
                {
                    throw new ArgumentException("Silahkan pilih data yang akan dikirim");
                }

                for (int i = 0; i < payload.Length; i++)
                {
                    // Hangfire evaluates the call's argument values when the job is created and
                    // stores them, so each job keeps this item's activity class and the creator id
                    // as they were at this moment.
                    string activityClass = payload[i];
                    backgroundJobClient.Enqueue<ISatuSehatResourcesService>(x => x.SendRoomLocation(activityClass, createBy));
                }
                // Only the number of queued jobs is logged here; each job's own outcome is not
                // known when this action returns.
                logger.LogInformation($"[Satu Sehat] Kirim Lokasi Bulk Running in Background Process - Total : {payload.Length}");

                // The message tells the user the work runs in the background and asks them to
                // refresh; the status shown by the list view changes only after the jobs run.
                HttpContext.Session.SetString("responseMessage", "Kirim Lokasi Berjalan Dalam Background Process - Total : " + payload.Length + " Silahkan Refresh Berkala");
                return RedirectToAction("Lokasi", "Sumber");
            }
            catch (ArgumentException ex)
            {
                logger.LogWarning(ex, "[Satu Sehat] Kirim Lokasi Get Exception Error : " + ex.Message);
                HttpContext.Session.SetString("responseMessage", "Lokasi Gagal Didaftarkan " + ex.Message);
                return RedirectToAction("Lokasi", "Sumber");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "[Satu Sehat] Kirim Lokasi Get Exception Error : " + ex.Message);
                HttpContext.Session.SetString("responseMessage", "Lokasi Gagal Didaftarkan " + ex.Message);
                return RedirectToAction("Lokasi", "Sumber");
            }
        }

        /// <summary>
        /// Drug case list for the "drug" module. The empty-string defaults for dateRange, status
        /// and kategori are passed to GetListCasesModuleDrug unchanged.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> Pharmacy(string dateRange = "", string status = "", string kategori = "")
        {
            sessionInit();

            var cases = await satuSehatService.GetListCasesModuleDrug(dateRange, status, kategori, "drug");

            return View(cases);
        }

        /// <summary>
        /// Drug activities of one case, loaded through coreService rather than satuSehatService.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> PharmacyDetail(string caseId)
        {
            sessionInit();

            var drug = await coreService.GetListActivityDrugByCaseId(caseId);

            return View(drug);
        }

        /// <summary>
        /// Each posted string is a case id. Each case becomes one scheduled SendPharmacyDrug job.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> KirimPharmacyPost(string[] payload)
        {
            try
            {
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(i => i.Type == "UserBy").FirstOrDefault().Value;

                if (payload.Length == 0)
                {
                    throw new ArgumentException("Silahkan pilih data yang akan dikirim");
                }

                // Jobs are staggered by item position: with four cases the delays are 0, 3, 6 and
                // 9 seconds, so the sends start spread out instead of all at once.
                for (int i = 0; i < payload.Length; i++)
                {
                    string caseId = payload[i];
                    backgroundJobClient.Schedule<ISatuSehatResourcesService>(x => x.SendPharmacyDrug(caseId, createBy), TimeSpan.FromSeconds(3 * i));
                }
                logger.LogInformation($"[Satu Sehat] Kirim Pharmacy Drug Bulk Running in Background Process - Total : {payload.Length}");

                HttpContext.Session.SetString("responseMessage", "Kirim Pharmacy Drug Berjalan Dalam Background Process - Total : " + payload.Length + " Silahkan Refresh Berkala");
                return RedirectToAction("Pharmacy", "Sumber");
            }
            catch (ArgumentException ex)
            {
                logger.LogWarning(ex, "[Satu Sehat] Kirim Pharmacy Drug Get Exception Error : " + ex.Message);
                HttpContext.Session.SetString("responseMessage", "Kirim Pharmacy Drug Gagal Didaftarkan " + ex.Message);
                return RedirectToAction("Pharmacy", "Sumber");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "[Satu Sehat] Kirim Pharmacy Drug Get Exception Error : " + ex.Message);
                HttpContext.Session.SetString("responseMessage", "Kirim Pharmacy Drug Gagal Didaftarkan " + ex.Message);
                return RedirectToAction("Pharmacy", "Sumber");
            }
        }

        /// <summary>
        /// Same list as Pharmacy but for the "drugrequest" module. KirimPharmacyRequestPost posts
        /// back to it.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> PharmacyRequest(string dateRange = "", string status = "", string kategori = "")
        {
            sessionInit();

            var cases = await satuSehatService.GetListCasesModuleDrug(dateRange, status, kategori, "drugrequest");

            return View(cases);
        }

        /// <summary>
        /// Bulk send of drug requests. It needs both the caller's "UserBy" and "NakesNik" claims,
        /// plus a patient NIK inside each payload item.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> KirimPharmacyRequestPost(string[] payload)
        {
            try
            {
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(i => i.Type == "UserBy").FirstOrDefault().Value;

                if (payload.Length == 0)
                {
                    throw new ArgumentException("Silahkan pilih data yang akan dikirim");
                }

                // Read once, after the empty check, and given unchanged to every job in this
                // batch.
                var nakesNik = httpContextAccessor.HttpContext.User.Claims.Where(i => i.Type == "NakesNik").FirstOrDefault().Value;

                for (int i = 0; i < payload.Length; i++)
                {
                    // Each item is "caseId#patientNik": "abc#123" gives caseId "abc" and
                    // patientNik "123". An item with no '#' makes payloadSplit[1] throw
                    // IndexOutOfRangeException, which the general catch handles. Jobs already
                    // scheduled for earlier items stay scheduled.
                    var payloadSplit = payload[i].Split("#");
                    string caseId = payloadSplit[0];
                    string patientNik = payloadSplit[1];
                    // Same 3-second-per-position stagger as KirimPharmacyPost.
                    backgroundJobClient.Schedule<ISatuSehatResourcesService>(x => x.SendPharmacyDrugRequest(caseId, createBy, patientNik, nakesNik), TimeSpan.FromSeconds(3 * i));
                }
                logger.LogInformation($"[Satu Sehat] Kirim Pharmacy Drug Request Bulk Running in Background Process - Total : {payload.Length}");

                HttpContext.Session.SetString("responseMessage", "Kirim Pharmacy Drug Request Berjalan Dalam Background Process - Total : " + payload.Length + " Silahkan Refresh Berkala");
                return RedirectToAction("PharmacyRequest", "Sumber");
            }
            catch (ArgumentException ex)
            {
                logger.LogWarning(ex, "[Satu Sehat] Kirim Pharmacy Drug Request Get Exception Error : " + ex.Message);
                HttpContext.Session.SetString("responseMessage", "Kirim Pharmacy Drug Request Didaftarkan " + ex.Message);
                return RedirectToAction("PharmacyRequest", "Sumber");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "[Satu Sehat] Kirim Pharmacy Drug Request Get Exception Error : " + ex.Message);
                HttpContext.Session.SetString("responseMessage", "Kirim Pharmacy Drug Request Didaftarkan " + ex.Message);
                return RedirectToAction("PharmacyRequest", "Sumber");
            }
        }


        /// <summary>
        /// List for the "drugstatement" module, the page KirimPharmacyStatementPost redirects to.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> PharmacyStatement(string dateRange = "", string status = "", string kategori = "")
        {
            sessionInit();

            var cases = await satuSehatService.GetListCasesModuleDrug(dateRange, status, kategori, "drugstatement");

            return View(cases);
        }

        /// <summary>
        /// Same flow as KirimPharmacyRequestPost, but each job calls SendPharmacyDrugStatement.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> KirimPharmacyStatementPost(string[] payload)
        {
            try
            {
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(i => i.Type == "UserBy").FirstOrDefault().Value;

                if (payload.Length == 0)
                {
                    throw new ArgumentException("Silahkan pilih data yang akan dikirim");
                }

                var nakesNik = httpContextAccessor.HttpContext.User.Claims.Where(i => i.Type == "NakesNik").FirstOrDefault().Value;

                // Items use the same "caseId#patientNik" format. Any '#'-separated part after the
                // second is ignored.
                for (int i = 0; i < payload.Length; i++)
                {
                    var payloadSplit = payload[i].Split("#");
                    string caseId = payloadSplit[0];
                    string patientNik = payloadSplit[1];
                    backgroundJobClient.Schedule<ISatuSehatResourcesService>(x => x.SendPharmacyDrugStatement(caseId, createBy, patientNik, nakesNik), TimeSpan.FromSeconds(3 * i));
                }
                logger.LogInformation($"[Satu Sehat] Kirim Pharmacy Drug Statement Bulk Running in Background Process - Total : {payload.Length}");

                HttpContext.Session.SetString("responseMessage", "Kirim Pharmacy Drug Statement Berjalan Dalam Background Process - Total : " + payload.Length + " Silahkan Refresh Berkala");
                return RedirectToAction("PharmacyStatement", "Sumber");
            }
            catch (ArgumentException ex)
            {
                logger.LogWarning(ex, "[Satu Sehat] Kirim Pharmacy Drug Statement Get Exception Error : " + ex.Message);
                HttpContext.Session.SetString("responseMessage", "Kirim Pharmacy Drug Statement Didaftarkan " + ex.Message);
                return RedirectToAction("PharmacyStatement", "Sumber");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "[Satu Sehat] Kirim Pharmacy Drug Statement Get Exception Error : " + ex.Message);
                HttpContext.Session.SetString("responseMessage", "Kirim Pharmacy Drug Statement Didaftarkan " + ex.Message);
                return RedirectToAction("PharmacyStatement", "Sumber");
            }
        }

        /// <summary>
        /// List for the "drugdispense" module, the page KirimPharmacyDispensePost redirects to.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> PharmacyDispense(string dateRange = "", string status = "", string kategori = "")
        {
            sessionInit();

            var cases = await satuSehatService.GetListCasesModuleDrug(dateRange, status, kategori, "drugdispense");

            return View(cases);
        }

        /// <summary>
        /// Bulk send of drug dispenses. Unlike the request and statement actions, each item also
        /// carries a type value that goes to SendPharmacyDrugDispense.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> KirimPharmacyDispensePost(string[] payload)
        {
            try
            {
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(i => i.Type == "UserBy").FirstOrDefault().Value;

                if (payload.Length == 0)
                {
                    throw new ArgumentException("Silahkan pilih data yang akan dikirim");
                }

                var nakesNik = httpContextAccessor.HttpContext.User.Claims.Where(i => i.Type == "NakesNik").FirstOrDefault().Value;

                for (int i = 0; i < payload.Length; i++)
                {
                    // Each item must be "caseId#patientNik#type": "abc#123#x" gives caseId "abc",
                    // patientNik "123" and type "x". Fewer than three parts throws
                    // IndexOutOfRangeException at the first missing index, after the jobs for
                    // earlier items have been scheduled.
                    var payloadSplit = payload[i].Split("#");
                    string caseId = payloadSplit[0];
                    string patientNik = payloadSplit[1];
                    string type = payloadSplit[2];
                    // The delay is again 3 seconds times the item's position, starting at zero for
                    // the first item.
                    backgroundJobClient.Schedule<ISatuSehatResourcesService>(x => x.SendPharmacyDrugDispense(caseId, createBy, patientNik, nakesNik, type), TimeSpan.FromSeconds(3 * i));
                }
                logger.LogInformation($"[Satu Sehat] Kirim Pharmacy Drug Dispense Bulk Running in Background Process - Total : {payload.Length}");

                HttpContext.Session.SetString("responseMessage", "Kirim Pharmacy Drug Dispense Berjalan Dalam Background Process - Total : " + payload.Length + " Silahkan Refresh Berkala");
                return RedirectToAction("PharmacyDispense", "Sumber");
            }
            catch (ArgumentException ex)
            {
                logger.LogWarning(ex, "[Satu Sehat] Kirim Pharmacy Drug Dispense Get Exception Error : " + ex.Message);
                HttpContext.Session.SetString("responseMessage", "Kirim Pharmacy Drug Dispense Didaftarkan " + ex.Message);
                return RedirectToAction("PharmacyDispense", "Sumber");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "[Satu Sehat] Kirim Pharmacy Drug Dispense Get Exception Error : " + ex.Message);
                HttpContext.Session.SetString("responseMessage", "Kirim Pharmacy Drug Dispense Didaftarkan " + ex.Message);
                return RedirectToAction("PharmacyDispense", "Sumber");
            }
        }
    }
}
