/*
 * Lists outpatient records for a chosen filter and sends selected ones onward through the
 * SatuSehat service interfaces. Each record type has a GET action that asks coreService for rows
 * and renders them. It also has a POST action that receives the checked rows as '#'-joined
 * strings, splits each one into fields and schedules one Hangfire job per row, spaced three
 * seconds apart. Encounters and disease history also have a GET action that sends a single row at
 * once and awaits the result. Every send action reads the NakesNik and UserBy claims of the
 * logged-in user, writes a status text under the session key responseMessage and redirects to its
 * list page, on success and in both catch blocks.
 */
using CoreEntities.DTO;
using CoreRepositories.Interfacases;
using Hangfire;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Options;
using System.Security.Claims;

namespace SatuSehatUI.Controllers.RawatJalan
{
    /// <summary>
    /// Applied at class level, so every action below needs an authenticated user. The send actions
    /// depend on that user carrying the NakesNik and UserBy claims.
    /// </summary>
    [Authorize]
    public class PelayananController : BaseController
    {
        /// <summary>
        /// Send failures are logged here: validation problems as warnings and other exceptions as
        /// errors, each with the exception attached.
        /// </summary>
        private readonly ILogger<PelayananController> logger;
        /// <summary>
        /// The send actions read the user's claims through this accessor rather than the
        /// controller's User property. Session writes go through the controller's HttpContext.
        /// </summary>
        private readonly IHttpContextAccessor httpContextAccessor;
        /// <summary>
        /// Used directly only by the single disease-history send. The bulk jobs name
        /// ISatuSehatService as a type, so Hangfire resolves their instance when the job runs, not
        /// this one.
        /// </summary>
        private ISatuSehatService satuSehatService;
        /// <summary>
        /// Used directly only by the single encounter send. Bulk encounter jobs resolve their own
        /// ISatuSehatResourcesService at execution time.
        /// </summary>
        private ISatuSehatResourcesService satuSehatResourcesService;
        /// <summary>
        /// Source of every list page: GetListKunjungan for encounters, GetListRiwayatPenyakit for
        /// disease history, and GetListErmPemeriksaan with a type key for the other record types.
        /// </summary>
        private ICoreService coreService;
        /// <summary>
        /// Hangfire client that persists each scheduled call together with its argument values, so
        /// the request can return before any row is sent.
        /// </summary>
        private readonly IBackgroundJobClient backgroundJobClient;
        /// <summary>
        /// The same options object is also handed to BaseController through the constructor chain.
        /// </summary>
        private readonly IOptions<SatuSehatSettingUISettings> setting;

        /// <summary>
        /// All dependencies come from dependency injection. The settings are forwarded to
        /// BaseController before the body stores its own reference.
        /// </summary>
        public PelayananController(ILogger<PelayananController> logger, ISatuSehatService satuSehatService, ISatuSehatResourcesService satuSehatResourcesService, ICoreService coreService, IHttpContextAccessor httpContextAccessor, IBackgroundJobClient backgroundJobClient, IOptions<SatuSehatSettingUISettings> setting) : base(setting)
        {
            this.logger = logger;
            this.satuSehatService = satuSehatService;
            this.satuSehatResourcesService = satuSehatResourcesService;
            this.coreService = coreService;
            this.httpContextAccessor = httpContextAccessor;
            this.backgroundJobClient = backgroundJobClient;
            this.setting = setting;
        }

        /// <summary>
        /// Encounter list page. It renders an empty list until the user has supplied all three
        /// filters.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> Kunjungan(string dateRange = "", string status = "", string kategori = "")
        {
            // Called before the early return, so the empty page and the filled page both go
            // through the same session setup in BaseController.
            sessionInit();
            // All three filters must be non-empty. For example, a dateRange with an empty status
            // renders an empty List<object> without querying coreService.
            if (string.IsNullOrEmpty(dateRange) || string.IsNullOrEmpty(status) || string.IsNullOrEmpty(kategori))
                return View(new List<object>());

            // The three filter strings are passed unchanged. Their format and meaning are left to
            // coreService.
            var kunjungan = await coreService.GetListKunjungan(dateRange, status, kategori);

            return View(kunjungan);
        }

        /// <summary>
        /// Sends one encounter immediately and waits for the outcome. The result is reported
        /// through the session message and a redirect to the list, not through the response body.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> KirimKunjungan(string caseId, string patientNik, string kategori)
        {
            try
            {
                // A null or empty patient NIK stops the send before any claim or service is
                // touched.
                if (string.IsNullOrEmpty(patientNik))
                {
                    throw new ArgumentException("Data NIK tidak ditemukan");
                }
                // Rejects NIKs shorter than 16 characters. For example, a 15-character value gets
                // this message, while 16 or more characters pass. Longer values are not rejected
                // here.
                if (patientNik.Length < 16)
                {
                    throw new ArgumentException("Data NIK tidak benar / NIK belum tersedia");
                }
                // Takes the first claim of type NakesNik. If the user has no such claim,
                // FirstOrDefault returns null, reading Value throws, and the general Exception
                // handler below catches it.
                var nakesNik = httpContextAccessor.HttpContext.User.Claims.Where(i => i.Type == "NakesNik").FirstOrDefault().Value;
                // createBy comes from the UserBy claim and is passed through to the service
                // unchanged.
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(i => i.Type == "UserBy").FirstOrDefault().Value;

                // This check covers a NakesNik claim that exists but holds an empty string.
                if (string.IsNullOrEmpty(nakesNik))
                {
                    throw new ArgumentException("NIK Nakes Tidak Ditemukan, Daftarkan terlebih dahulu pada akun login");
                }
                // Awaited inline, so the request lasts as long as the remote send. The service
                // reports success or failure as a bool.
                var response = await satuSehatResourcesService.SendEncounterToSatuSehat(caseId, patientNik, nakesNik, kategori, createBy);
                // A false result is not an exception. It only selects the failure text written in
                // the else branch.
                if (response)
                {
                    HttpContext.Session.SetString("responseMessage", $"Kunjungan Berhasil Didaftarkan");
                }
                else
                {
                    HttpContext.Session.SetString("responseMessage", $"Kunjungan Gagal Didaftarkan");
                }

                // Post-Redirect-Get back to the encounter list, so refreshing the page does not
                // resend.
                return RedirectToAction("Kunjungan", "Pelayanan");
            }
            catch (ArgumentException ex)
            {
                // Validation failures raised above are logged as warnings. Their message is
                // appended to the failure text so the user sees which check failed.
                logger.LogWarning(ex, $"[Satu Sehat] Kirim Kunjungan Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"Kunjungan Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("Kunjungan", "Pelayanan");
            }
            catch (Exception ex)
            {
                // Any other exception, including a missing claim or a service error, is logged as
                // an error. The raw exception message is shown to the user in the same way.
                logger.LogError(ex, $"[Satu Sehat] Kirim Kunjungan Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"Kunjungan Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("Kunjungan", "Pelayanan");
            }
        }

        /// <summary>
        /// Bulk encounter send. It requires a valid antiforgery token and turns each selected row
        /// into one delayed background job, without waiting for any of them.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> KirimKunjunganPost(string[] payload)
        {
            try
            {
                // No rows selected gives an empty array, which is reported as a validation message
                // instead of scheduling nothing.
                if (payload.Length == 0)
                {
                    throw new ArgumentException("Silahkan pilih data yang akan dikirim");
                }
                // The claims are read once and shared by every job in the batch, so all rows are
                // attributed to the same health worker and user.
                var nakesNik = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "NakesNik").FirstOrDefault().Value;
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "UserBy").FirstOrDefault().Value;

                if (string.IsNullOrEmpty(nakesNik))
                {
                    throw new ArgumentException("NIK Nakes Tidak Ditemukan, Daftarkan terlebih dahulu pada akun login");
                }

                // The loop index drives the delay, so the row order in the form decides the send
                // order.
                for (int i = 0; i < payload.Length; i++)
                {
                    //format payload : caseId#patientNik
                    var payloadSplit = payload[i].Split("#");
                    // Row layout is caseId#patientNik#kategori. Extra fields are ignored. A row
                    // with fewer than three fields throws IndexOutOfRangeException, which the
                    // general handler catches, while jobs already scheduled for earlier rows stay
                    // scheduled.
                    var caseId = payloadSplit[0];
                    // Unlike the single send, no length or emptiness check is applied to the
                    // patient NIK here. The value goes to the job as given.
                    var patientNik = payloadSplit[1];
                    var kategori = payloadSplit[2];
                    // Each job is delayed by 3·i seconds: row 0 runs at once, row 1 after 3 s, and
                    // row 4 after 12 s. Ten rows spread over 27 s. The bool the service returns is
                    // not seen by this controller.
                    backgroundJobClient.Schedule<ISatuSehatResourcesService>(x => x.SendEncounterToSatuSehat(caseId, patientNik, nakesNik, kategori, createBy), TimeSpan.FromSeconds(3 * i));
                }
                // The logged total is the number of jobs scheduled, not the number sent
                // successfully.
                logger.LogInformation($"[Satu Sehat] Kirim Kunjungan Bulk Background Process - Total : {payload.Length}");
                // The message tells the user that the work is queued and that results appear only
                // after later refreshes.
                HttpContext.Session.SetString("responseMessage", $"Kirim Kunjungan Berjalan Dalam Background Process - Total : {payload.Length} Silahkan Refresh Berkala");

                return RedirectToAction("Kunjungan", "Pelayanan");

            }
            catch (ArgumentException ex)
            {
                logger.LogWarning(ex, $"[Satu Sehat] Kirim Kunjungan Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"Kunjungan Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("Kunjungan", "Pelayanan");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"[Satu Sehat] Kirim Kunjungan Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"Kunjungan Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("Kunjungan", "Pelayanan");
            }
        }

        #region RiwayatPenyakit
        /// <summary>
        /// Disease-history list page, reached through this attribute route. It needs a module
        /// filter in addition to the three filters the other lists use.
        /// </summary>
        [HttpGet]
        [Route("{Controller}/Anamnesis/Riwayat/Penyakit")]
        public async Task<IActionResult> RiwayatPenyakit(string dateRange = "", string status = "", string kategori = "", string module = "")
        {
            // Runs before the early return, so the empty page also goes through BaseController's
            // session setup.
            sessionInit();
            // Any empty filter among the four renders an empty list. For example, all filters set
            // except module gives no query.
            if (string.IsNullOrEmpty(dateRange) || string.IsNullOrEmpty(status) || string.IsNullOrEmpty(kategori) || string.IsNullOrEmpty(module))
                return View(new List<object>());

            // ViewBag.module is set only when a query actually runs, so the empty-list page
            // renders without it.
            ViewBag.module = module;
            // The module value is passed to coreService along with the other filters.
            var result = await coreService.GetListRiwayatPenyakit(dateRange, status, kategori, module);

            return View(result);
        }

        /// <summary>
        /// Sends one disease-history record at once, using the encounter id returned by the
        /// platform and a module type supplied by the caller.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> KirimRiwayatPenyakit(string caseId, string patientNik, string encounterSatuSehatId, string kategori, string moduleType)
        {
            try
            {
                // The same NIK rules as the single encounter send apply: an empty value is
                // rejected first, then any value shorter than 16 characters.
                if (string.IsNullOrEmpty(patientNik))
                {
                    throw new ArgumentException("Data NIK tidak ditemukan");
                }
                if (patientNik.Length < 16)
                {
                    throw new ArgumentException("Data NIK tidak benar / NIK belum tersedia");
                }
                // A missing NakesNik claim throws on Value and ends in the general handler, not in
                // the NIK message below.
                var nakesNik = httpContextAccessor.HttpContext.User.Claims.Where(i => i.Type == "NakesNik").FirstOrDefault().Value;
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(i => i.Type == "UserBy").FirstOrDefault().Value;

                if (string.IsNullOrEmpty(nakesNik))
                {
                    throw new ArgumentException("NIK Nakes Tidak Ditemukan, Daftarkan terlebih dahulu pada akun login");
                }
                // Goes through satuSehatService, not the resources service, and passes the fixed
                // value 3 as the last argument. The bulk path passes the row index in that
                // position.
                var response = await satuSehatService.SendRiwayatPenyakitToSatuSehat(caseId, patientNik, nakesNik, encounterSatuSehatId, kategori, moduleType, createBy, 3);
                // Only the bool result selects the message. The details of a failure stay inside
                // the service.
                if (response)
                {
                    HttpContext.Session.SetString("responseMessage", $"Riwayat Penyakit Berhasil Didaftarkan");
                }
                else
                {
                    HttpContext.Session.SetString("responseMessage", $"Riwayat Penyakit Gagal Didaftarkan");
                }

                // Redirects to the attribute-routed disease-history list. The previous filter
                // values are not carried in the redirect.
                return RedirectToAction("RiwayatPenyakit", "Pelayanan");
            }
            catch (ArgumentException ex)
            {
                // Warning-level logging for the validation messages thrown above, which are shown
                // to the user as well.
                logger.LogWarning(ex, $"[Satu Sehat] Kirim Riwayat Penyakit Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"Riwayat Penyakit Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("RiwayatPenyakit", "Pelayanan");
            }
            catch (Exception ex)
            {
                // Unexpected errors are logged at error level. Their message is still shown to the
                // user.
                logger.LogError(ex, $"[Satu Sehat] Kirim Riwayat Penyakit Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"Riwayat Penyakit Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("RiwayatPenyakit", "Pelayanan");
            }
        }

        /// <summary>
        /// Bulk disease-history send. Each checked row becomes one delayed job on
        /// ISatuSehatService.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> KirimRiwayatPenyakitPost(string[] payload)
        {
            try
            {
                // An empty selection is reported back to the list page and no jobs are scheduled.
                if (payload.Length == 0)
                {
                    throw new ArgumentException("Silahkan pilih data yang akan dikirim");
                }
                // Claims are read once before the loop. Every job receives the same nakesNik and
                // createBy.
                var nakesNik = httpContextAccessor.HttpContext.User.Claims.Where(i => i.Type == "NakesNik").FirstOrDefault().Value;
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(i => i.Type == "UserBy").FirstOrDefault().Value;

                if (string.IsNullOrEmpty(nakesNik))
                {
                    throw new ArgumentException("NIK Nakes Tidak Ditemukan, Daftarkan terlebih dahulu pada akun login");
                }

                // Rows are scheduled in form order. A malformed row stops the loop at that point,
                // and the jobs already scheduled stay scheduled.
                for (int i = 0; i < payload.Length; i++)
                {
                    //format payload : caseId#patientNik
                    var payloadSplit = payload[i].Split("#");
                    // Row layout is caseId#patientNik#encounterSatuSehatId#kategori. Four fields
                    // are required.
                    var caseId = payloadSplit[0];
                    var patientNik = payloadSplit[1];
                    // The third field is the encounter id passed to the platform call, so rows
                    // normally come from encounters that were already sent.
                    var encounterSatuSehatId = payloadSplit[2];
                    var kategori = payloadSplit[3];
                    // The bulk path passes an empty moduleType and the row index i as the last
                    // argument. Hangfire stores argument values at scheduling time, so the third
                    // row is stored with 2 and a delay of 6 s.
                    backgroundJobClient.Schedule<ISatuSehatService>(x => x.SendRiwayatPenyakitToSatuSehat(caseId, patientNik, nakesNik, encounterSatuSehatId, kategori, string.Empty, createBy, i), TimeSpan.FromSeconds(3 * i));
                }
                // Counts scheduled jobs only. Their outcomes are not tracked here.
                logger.LogInformation($"[Satu Sehat] Kirim Riwayat Penyakit Bulk Background Process - Total : {payload.Length}");
                // Users are told to refresh the list later to see the results of the background
                // sends.
                HttpContext.Session.SetString("responseMessage", $"Kirim Riwayat Penyakit Berjalan Dalam Background Process - Total : {payload.Length} Silahkan Refresh Berkala");

                return RedirectToAction("RiwayatPenyakit", "Pelayanan");

            }
            catch (ArgumentException ex)
            {
                logger.LogWarning(ex, $"[Satu Sehat] Kirim Riwayat Penyakit Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"Riwayat Penyakit Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("RiwayatPenyakit", "Pelayanan");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"[Satu Sehat] Kirim Riwayat Penyakit Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"Riwayat Penyakit Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("RiwayatPenyakit", "Pelayanan");
            }
        }
        #endregion

        #region Questioner
        /// <summary>
        /// Questionnaire list page under its attribute route. Unlike the encounter list, it queries
        /// even when the filters are empty.
        /// </summary>
        [HttpGet]
        [Route("{Controller}/Questioner/obat/pengkajian/resep")]
        public async Task<IActionResult> Questioner(string dateRange = "", string status = "", string kategori = "")
        {
            // Session setup from BaseController runs before the query.
            sessionInit();

            // The first argument selects the record type inside GetListErmPemeriksaan. Empty
            // filter strings are passed through unchanged.
            var result = await coreService.GetListErmPemeriksaan("questionnaire", dateRange, status, kategori);
            return View(result);
        }

        /// <summary>
        /// Bulk questionnaire send. Each row becomes one delayed SendQuestionareSatuSehat job.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> KirimQuestionerPost(string[] payload)
        {
            try
            {
                // An empty selection is rejected before the claims are read.
                if (payload.Length == 0)
                {
                    throw new ArgumentException("Silahkan pilih data yang akan dikirim");
                }
                // A missing NakesNik claim throws here, and the general handler turns it into a
                // failure message.
                var nakesNik = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "NakesNik").FirstOrDefault().Value;
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "UserBy").FirstOrDefault().Value;

                if (string.IsNullOrEmpty(nakesNik))
                {
                    throw new ArgumentException("NIK Nakes Tidak Ditemukan, Daftarkan terlebih dahulu pada akun login");
                }

                // The delay again grows by three seconds per row index.
                for (int i = 0; i < payload.Length; i++)
                {
                    //format payload : caseId#patientNik#alergi
                    var payloadSplit = payload[i].Split("#");
                    // Row layout is caseId#patientNik#allergyCode#encounterId#kategori. Five
                    // fields are required.
                    var caseId = payloadSplit[0];
                    var patientNik = payloadSplit[1];
                    // The allergy flag is false when the third field contains "00" anywhere and
                    // true otherwise. For example, "00" gives false, "01" gives true, and "100"
                    // gives false.
                    var alergi = payloadSplit[2].Contains("00") ? false : true;
                    // The encounter id comes from the fourth field and is passed to the job ahead
                    // of the allergy flag.
                    var encounterId = payloadSplit[3];
                    var kategory = payloadSplit[4];
                    // The argument order is caseId, patientNik, nakesNik, encounterId, alergi,
                    // createBy, kategori, which differs from the order of the row fields.
                    backgroundJobClient.Schedule<ISatuSehatService>(x => x.SendQuestionareSatuSehat(caseId, patientNik, nakesNik, encounterId, alergi, createBy, kategory), TimeSpan.FromSeconds(3 * i));
                }
                // The log records only how many jobs were scheduled.
                logger.LogInformation($"[Satu Sehat] Kirim Questionaire Bulk Background Process - Total : {payload.Length}");
                HttpContext.Session.SetString("responseMessage", $"Kirim Questionaire Berjalan Dalam Background Process - Total : {payload.Length} Silahkan Refresh Berkala");

                // Redirects to the questionnaire list through its attribute route.
                return RedirectToAction("Questioner", "Pelayanan");

            }
            catch (ArgumentException ex)
            {
                // Validation messages are logged as warnings and shown with the questionnaire
                // failure prefix.
                logger.LogWarning(ex, $"[Satu Sehat] Kirim Questionaire Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"Questionaire Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("Questioner", "Pelayanan");
            }
            catch (Exception ex)
            {
                // Other exceptions, such as a row with too few fields, land here and are shown
                // with their raw message.
                logger.LogError(ex, $"[Satu Sehat] Kirim Questionaire Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"Questionaire Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("Questioner", "Pelayanan");
            }
        }
        #endregion

        #region CarePlan
        /// <summary>
        /// Care-plan list page. The query runs with whatever filters arrive, including empty ones.
        /// </summary>
        [HttpGet]
        [Route("{Controller}/care/plan")]
        public async Task<IActionResult> CarePlan(string dateRange = "", string status = "", string kategori = "")
        {
            sessionInit();


            // Uses the "careplan" key of the shared examination query.
            var result = await coreService.GetListErmPemeriksaan("careplan", dateRange, status, kategori);
            return View(result);
        }

        /// <summary>
        /// Bulk care-plan send, with one delayed SendCareplanSatuSehat job per row.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> KirimCarePlanPost(string[] payload)
        {
            try
            {
                // A submit with no rows is turned into a user message and schedules no jobs.
                if (payload.Length == 0)
                {
                    throw new ArgumentException("Silahkan pilih data yang akan dikirim");
                }
                // The claims are read once for the batch.
                var nakesNik = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "NakesNik").FirstOrDefault().Value;
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "UserBy").FirstOrDefault().Value;

                if (string.IsNullOrEmpty(nakesNik))
                {
                    throw new ArgumentException("NIK Nakes Tidak Ditemukan, Daftarkan terlebih dahulu pada akun login");
                }

                // Row order sets the send order through the 3·i second delay.
                for (int i = 0; i < payload.Length; i++)
                {
                    //format payload : caseId#patientNik
                    var payloadSplit = payload[i].Split("#");
                    // Row layout is
                    // caseId#patientNik#tindakLanjut#encounterId#kategori#createdDate. Six fields
                    // are required.
                    var caseId = payloadSplit[0];
                    var patientNik = payloadSplit[1];
                    // The third field is the follow-up text. It sits before the encounter id in
                    // the row but is passed after it.
                    var tindakLanjut = payloadSplit[2];
                    var encounterId = payloadSplit[3];
                    var kategory = payloadSplit[4];
                    // createdDate stays a string exactly as written in the row. Any parsing is
                    // done by the service.
                    var createdDate = payloadSplit[5];
                    // Argument order is caseId, patientNik, nakesNik, encounterId, tindakLanjut,
                    // createdDate, createBy, kategori. The last two swap places relative to the
                    // row, where kategori comes before createdDate.
                    backgroundJobClient.Schedule<ISatuSehatService>(x => x.SendCareplanSatuSehat(caseId, patientNik, nakesNik, encounterId, tindakLanjut, createdDate, createBy, kategory), TimeSpan.FromSeconds(3 * i));
                }
                // The total logged is the number of rows queued.
                logger.LogInformation($"[Satu Sehat] Kirim CarePlan Bulk Background Process - Total : {payload.Length}");
                HttpContext.Session.SetString("responseMessage", $"Kirim CarePlan Berjalan Dalam Background Process - Total : {payload.Length} Silahkan Refresh Berkala");

                // Post-Redirect-Get back to the care-plan list.
                return RedirectToAction("CarePlan", "Pelayanan");

            }
            catch (ArgumentException ex)
            {
                // Warning-level logging for the messages thrown by the checks above.
                logger.LogWarning(ex, $"[Satu Sehat] Kirim CarePlan Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"CarePlan Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("CarePlan", "Pelayanan");
            }
            catch (Exception ex)
            {
                // Error-level logging for any other exception. Jobs scheduled before the failure
                // remain queued.
                logger.LogError(ex, $"[Satu Sehat] Kirim CarePlan Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"CarePlan Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("CarePlan", "Pelayanan");
            }
        }
        #endregion

        #region AlergyIntolerance
        /// <summary>
        /// Allergy-intolerance list page, queried with the filters as given.
        /// </summary>
        [HttpGet]
        [Route("{Controller}/alergy/intolerance")]
        public async Task<IActionResult> AlergyIntolerance(string dateRange = "", string status = "", string kategori = "")
        {
            sessionInit();


            // Uses the "alergyintolerance" key of the shared examination query.
            var result = await coreService.GetListErmPemeriksaan("alergyintolerance", dateRange, status, kategori);
            return View(result);
        }

        /// <summary>
        /// Bulk allergy send. It carries the most fields of any row format in this controller.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> KirimAlergyIntolerancePost(string[] payload)
        {
            try
            {
                // An empty selection produces a message, and no claims are read.
                if (payload.Length == 0)
                {
                    throw new ArgumentException("Silahkan pilih data yang akan dikirim");
                }
                // The NakesNik claim is required. If it is missing, the Value access throws into
                // the general handler.
                var nakesNik = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "NakesNik").FirstOrDefault().Value;
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "UserBy").FirstOrDefault().Value;

                if (string.IsNullOrEmpty(nakesNik))
                {
                    throw new ArgumentException("NIK Nakes Tidak Ditemukan, Daftarkan terlebih dahulu pada akun login");
                }

                // One job per row, delayed 0, 3, 6 … seconds.
                for (int i = 0; i < payload.Length; i++)
                {
                    //format payload : caseId#patientNik
                    var payloadSplit = payload[i].Split("#");
                    // Row layout is
                    // caseId#patientNik#alergi#encounterId#kategori#createdDate#food#air#drug.
                    // Nine fields are required.
                    var caseId = payloadSplit[0];
                    var patientNik = payloadSplit[1];
                    // Here the allergy field stays the raw string. Unlike the questionnaire path,
                    // it is not turned into a bool.
                    var alergi = payloadSplit[2];
                    var encounterId = payloadSplit[3];
                    var kategory = payloadSplit[4];
                    var createdDate = payloadSplit[5];
                    // Fields 6 to 8 carry the food, airborne and drug allergy values. They are
                    // passed to the job in that order, after kategori.
                    var alergiMakan = payloadSplit[6];
                    var alergiUdara = payloadSplit[7];
                    var alergiObat = payloadSplit[8];
                    // Eleven arguments are stored with the job. Changing the row layout means
                    // updating these indexes and the service signature together.
                    backgroundJobClient.Schedule<ISatuSehatService>(x => x.SendAlergyIntoleranceSatuSehat(caseId, patientNik, nakesNik, encounterId, alergi, createdDate, createBy, kategory, alergiMakan, alergiUdara, alergiObat), TimeSpan.FromSeconds(3 * i));
                }
                // Records how many allergy jobs were queued.
                logger.LogInformation($"[Satu Sehat] Kirim AlergyIntolerance Bulk Background Process - Total : {payload.Length}");
                HttpContext.Session.SetString("responseMessage", $"Kirim AlergyIntolerance Berjalan Dalam Background Process - Total : {payload.Length} Silahkan Refresh Berkala");

                // Returns to the allergy list through its attribute route.
                return RedirectToAction("AlergyIntolerance", "Pelayanan");

            }
            catch (ArgumentException ex)
            {
                // Validation errors are logged as warnings and shown with the AlergyIntolerance
                // prefix.
                logger.LogWarning(ex, $"[Satu Sehat] Kirim AlergyIntolerance Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"AlergyIntolerance Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("AlergyIntolerance", "Pelayanan");
            }
            catch (Exception ex)
            {
                // Other failures are logged at error level. A short row is reported with the index
                // error's message.
                logger.LogError(ex, $"[Satu Sehat] Kirim AlergyIntolerance Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"AlergyIntolerance Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("AlergyIntolerance", "Pelayanan");
            }
        }
        #endregion

        #region ClinicalImpression
        /// <summary>
        /// Clinical-impression list page. It queries even with empty filters.
        /// </summary>
        [HttpGet]
        [Route("{Controller}/clinical/impression")]
        public async Task<IActionResult> ClinicalImpression(string dateRange = "", string status = "", string kategori = "")
        {
            sessionInit();


            // Uses the "clinicalimpression" key of the shared examination query.
            var result = await coreService.GetListErmPemeriksaan("clinicalimpression", dateRange, status, kategori);
            return View(result);
        }

        /// <summary>
        /// Bulk clinical-impression send, one delayed job per selected row.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> KirimClinicalImpressionPost(string[] payload)
        {
            try
            {
                // A submit with nothing selected is reported and schedules nothing.
                if (payload.Length == 0)
                {
                    throw new ArgumentException("Silahkan pilih data yang akan dikirim");
                }
                // The same claim pair as the other bulk actions, read once.
                var nakesNik = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "NakesNik").FirstOrDefault().Value;
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "UserBy").FirstOrDefault().Value;

                if (string.IsNullOrEmpty(nakesNik))
                {
                    throw new ArgumentException("NIK Nakes Tidak Ditemukan, Daftarkan terlebih dahulu pada akun login");
                }

                // Jobs are spaced three seconds apart by row index.
                for (int i = 0; i < payload.Length; i++)
                {
                    //format payload : caseId#patientNik
                    var payloadSplit = payload[i].Split("#");
                    // Row layout is
                    // caseId#patientNik#diagnosaPrimer#encounterId#kategori#createdDate#keluhanUtama.
                    // Seven fields are required.
                    var caseId = payloadSplit[0];
                    var patientNik = payloadSplit[1];
                    // The primary diagnosis is the third field. It is passed after the encounter
                    // id.
                    var diagnosaPrimer = payloadSplit[2];
                    var encounterId = payloadSplit[3];
                    var kategory = payloadSplit[4];
                    var createdDate = payloadSplit[5];
                    // The main complaint is the last field and is also the last job argument.
                    var keluhanUtama = payloadSplit[6];
                    // Argument order is caseId, patientNik, nakesNik, encounterId, diagnosaPrimer,
                    // createdDate, createBy, kategory, keluhanUtama.
                    backgroundJobClient.Schedule<ISatuSehatService>(x => x.SendClinicalImpressionSatuSehat(caseId, patientNik, nakesNik, encounterId, diagnosaPrimer, createdDate, createBy, kategory, keluhanUtama), TimeSpan.FromSeconds(3 * i));
                }
                // Logs the number of jobs scheduled for this batch.
                logger.LogInformation($"[Satu Sehat] Kirim ClinicalImpression Bulk Background Process - Total : {payload.Length}");
                HttpContext.Session.SetString("responseMessage", $"Kirim ClinicalImpression Berjalan Dalam Background Process - Total : {payload.Length} Silahkan Refresh Berkala");

                // Redirects to the clinical-impression list.
                return RedirectToAction("ClinicalImpression", "Pelayanan");

            }
            catch (ArgumentException ex)
            {
                // Validation messages are logged as warnings and shown with the ClinicalImpression
                // prefix.
                logger.LogWarning(ex, $"[Satu Sehat] Kirim ClinicalImpression Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"ClinicalImpression Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("ClinicalImpression", "Pelayanan");
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are logged as errors. The user sees their raw message.
                logger.LogError(ex, $"[Satu Sehat] Kirim ClinicalImpression Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"ClinicalImpression Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("ClinicalImpression", "Pelayanan");
            }
        }
        #endregion

        #region resumediet
        /// <summary>
        /// Diet-summary list page, queried with the filters as given.
        /// </summary>
        [HttpGet]
        [Route("{Controller}/resume/diet")]
        public async Task<IActionResult> ResumeDiet(string dateRange = "", string status = "", string kategori = "")
        {
            sessionInit();


            // Uses the "resumediet" key of the shared examination query.
            var result = await coreService.GetListErmPemeriksaan("resumediet", dateRange, status, kategori);
            return View(result);
        }

        /// <summary>
        /// Bulk diet-summary send. From here on, the send actions share the five-field row layout.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> KirimResumeDietPost(string[] payload)
        {
            try
            {
                // An empty selection returns a message without scheduling any jobs.
                if (payload.Length == 0)
                {
                    throw new ArgumentException("Silahkan pilih data yang akan dikirim");
                }
                // The claims are read once for the whole batch.
                var nakesNik = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "NakesNik").FirstOrDefault().Value;
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "UserBy").FirstOrDefault().Value;

                if (string.IsNullOrEmpty(nakesNik))
                {
                    throw new ArgumentException("NIK Nakes Tidak Ditemukan, Daftarkan terlebih dahulu pada akun login");
                }

                // The 3·i second spacing applies as in the other bulk actions.
                for (int i = 0; i < payload.Length; i++)
                {
                    //format payload : caseId#patientNik
                    var payloadSplit = payload[i].Split("#");
                    // Row layout is caseId#patientNik#encounterId#kategori#createdDate. Five
                    // fields are required. Procedure, service request, specimen, diagnostic
                    // report, episode of care, imaging study and immunization rows use this same
                    // layout.
                    var caseId = payloadSplit[0];
                    var patientNik = payloadSplit[1];
                    var encounterId = payloadSplit[2];
                    var kategory = payloadSplit[3];
                    // createdDate is the last field, but in the job call it comes before createBy
                    // and kategory.
                    var createdDate = payloadSplit[4];
                    // Argument order is caseId, patientNik, nakesNik, encounterId, createdDate,
                    // createBy, kategory.
                    backgroundJobClient.Schedule<ISatuSehatService>(x => x.SendResumeDietSatuSehat(caseId, patientNik, nakesNik, encounterId, createdDate, createBy, kategory), TimeSpan.FromSeconds(3 * i));
                }
                // Records the number of diet-summary jobs queued.
                logger.LogInformation($"[Satu Sehat] Kirim ResumeDiet Bulk Background Process - Total : {payload.Length}");
                HttpContext.Session.SetString("responseMessage", $"Kirim ResumeDiet Berjalan Dalam Background Process - Total : {payload.Length} Silahkan Refresh Berkala");

                // Returns to the diet-summary list through its attribute route.
                return RedirectToAction("ResumeDiet", "Pelayanan");

            }
            catch (ArgumentException ex)
            {
                // Validation messages are logged as warnings and shown with the ResumeDiet prefix.
                logger.LogWarning(ex, $"[Satu Sehat] Kirim ResumeDiet Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"ResumeDiet Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("ResumeDiet", "Pelayanan");
            }
            catch (Exception ex)
            {
                // Other exceptions are logged as errors, and their message is shown to the user.
                logger.LogError(ex, $"[Satu Sehat] Kirim ResumeDiet Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"ResumeDiet Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("ResumeDiet", "Pelayanan");
            }
        }
        #endregion

        #region Procedure
        /// <summary>
        /// Procedure list page. The query runs even when the filters are empty.
        /// </summary>
        [HttpGet]
        [Route("{Controller}/procedure")]
        public async Task<IActionResult> Procedure(string dateRange = "", string status = "", string kategori = "")
        {
            sessionInit();


            // Uses the "procedure" key of the shared examination query.
            var result = await coreService.GetListErmPemeriksaan("procedure", dateRange, status, kategori);
            return View(result);
        }

        /// <summary>
        /// Bulk procedure send, with one delayed SendProcedureSatuSehat job per row.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> KirimProcedurePost(string[] payload)
        {
            try
            {
                // Nothing selected means a message and no jobs.
                if (payload.Length == 0)
                {
                    throw new ArgumentException("Silahkan pilih data yang akan dikirim");
                }
                // A missing NakesNik claim throws on Value and is reported by the general handler.
                var nakesNik = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "NakesNik").FirstOrDefault().Value;
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "UserBy").FirstOrDefault().Value;

                if (string.IsNullOrEmpty(nakesNik))
                {
                    throw new ArgumentException("NIK Nakes Tidak Ditemukan, Daftarkan terlebih dahulu pada akun login");
                }

                // With 20 rows, the last job is delayed by 57 seconds.
                for (int i = 0; i < payload.Length; i++)
                {
                    //format payload : caseId#patientNik
                    var payloadSplit = payload[i].Split("#");
                    // The five-field layout: caseId#patientNik#encounterId#kategori#createdDate.
                    var caseId = payloadSplit[0];
                    var patientNik = payloadSplit[1];
                    var encounterId = payloadSplit[2];
                    var kategory = payloadSplit[3];
                    var createdDate = payloadSplit[4];
                    // The procedure rows are sent through SendProcedureSatuSehat, with the
                    // same argument order as the diet-summary job.
                    backgroundJobClient.Schedule<ISatuSehatService>(x => x.SendProcedureSatuSehat(caseId, patientNik, nakesNik, encounterId, createdDate, createBy, kategory), TimeSpan.FromSeconds(3 * i));
                }
                // Only the scheduled count is logged.
                logger.LogInformation($"[Satu Sehat] Kirim Procedure Bulk Background Process - Total : {payload.Length}");
                HttpContext.Session.SetString("responseMessage", $"Kirim Procedure Berjalan Dalam Background Process - Total : {payload.Length} Silahkan Refresh Berkala");

                // Redirects to the procedure list.
                return RedirectToAction("Procedure", "Pelayanan");

            }
            catch (ArgumentException ex)
            {
                // Warning-level logging for the validation messages above.
                logger.LogWarning(ex, $"[Satu Sehat] Kirim Procedure Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"Procedure Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("Procedure", "Pelayanan");
            }
            catch (Exception ex)
            {
                // Error-level logging for all other exceptions, including a row with too few
                // fields.
                logger.LogError(ex, $"[Satu Sehat] Kirim Procedure Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"Procedure Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("Procedure", "Pelayanan");
            }
        }
        #endregion

        #region ServiceRequest
        /// <summary>
        /// Service-request list page, queried with the filters as given.
        /// </summary>
        [HttpGet]
        [Route("{Controller}/service/request")]
        public async Task<IActionResult> ServiceRequest(string dateRange = "", string status = "", string kategori = "")
        {
            sessionInit();


            // Uses the "servicerequest" key of the shared examination query.
            var result = await coreService.GetListErmPemeriksaan("servicerequest", dateRange, status, kategori);
            return View(result);
        }

        /// <summary>
        /// Bulk service-request send. Each row becomes one delayed job.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> KirimServiceRequestPost(string[] payload)
        {
            try
            {
                // An empty selection is rejected with a message.
                if (payload.Length == 0)
                {
                    throw new ArgumentException("Silahkan pilih data yang akan dikirim");
                }
                // The claims are read once and reused for every row.
                var nakesNik = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "NakesNik").FirstOrDefault().Value;
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "UserBy").FirstOrDefault().Value;

                if (string.IsNullOrEmpty(nakesNik))
                {
                    throw new ArgumentException("NIK Nakes Tidak Ditemukan, Daftarkan terlebih dahulu pada akun login");
                }

                // Row order decides the send order, three seconds apart.
                for (int i = 0; i < payload.Length; i++)
                {
                    //format payload : caseId#patientNik
                    var payloadSplit = payload[i].Split("#");
                    // The five-field layout: caseId#patientNik#encounterId#kategori#createdDate.
                    var caseId = payloadSplit[0];
                    var patientNik = payloadSplit[1];
                    var encounterId = payloadSplit[2];
                    var kategory = payloadSplit[3];
                    var createdDate = payloadSplit[4];
                    // Same argument order as the diet-summary job, sent to
                    // SendServiceRequestSatuSehat.
                    backgroundJobClient.Schedule<ISatuSehatService>(x => x.SendServiceRequestSatuSehat(caseId, patientNik, nakesNik, encounterId, createdDate, createBy, kategory), TimeSpan.FromSeconds(3 * i));
                }
                // Logs how many service-request jobs were queued.
                logger.LogInformation($"[Satu Sehat] Kirim ServiceRequest Bulk Background Process - Total : {payload.Length}");
                HttpContext.Session.SetString("responseMessage", $"Kirim ServiceRequest Berjalan Dalam Background Process - Total : {payload.Length} Silahkan Refresh Berkala");

                // Redirects to the service-request list.
                return RedirectToAction("ServiceRequest", "Pelayanan");

            }
            catch (ArgumentException ex)
            {
                // Validation messages are logged as warnings and shown with the ServiceRequest
                // prefix.
                logger.LogWarning(ex, $"[Satu Sehat] Kirim ServiceRequest Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"ServiceRequest Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("ServiceRequest", "Pelayanan");
            }
            catch (Exception ex)
            {
                // Unexpected failures are logged as errors and shown with their message.
                logger.LogError(ex, $"[Satu Sehat] Kirim ServiceRequest Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"ServiceRequest Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("ServiceRequest", "Pelayanan");
            }
        }
        #endregion

        #region Specimen
        /// <summary>
        /// Specimen list page. The query runs with whatever filters arrive.
        /// </summary>
        [HttpGet]
        [Route("{Controller}/specimen")]
        public async Task<IActionResult> Specimen(string dateRange = "", string status = "", string kategori = "")
        {
            sessionInit();


            // Uses the "specimen" key of the shared examination query.
            var result = await coreService.GetListErmPemeriksaan("specimen", dateRange, status, kategori);
            return View(result);
        }

        /// <summary>
        /// Bulk specimen send, one delayed job per selected row.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> KirimSpecimenPost(string[] payload)
        {
            try
            {
                // Nothing selected leads to a message only.
                if (payload.Length == 0)
                {
                    throw new ArgumentException("Silahkan pilih data yang akan dikirim");
                }
                // The NakesNik claim must exist. Its absence throws into the general handler.
                var nakesNik = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "NakesNik").FirstOrDefault().Value;
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "UserBy").FirstOrDefault().Value;

                if (string.IsNullOrEmpty(nakesNik))
                {
                    throw new ArgumentException("NIK Nakes Tidak Ditemukan, Daftarkan terlebih dahulu pada akun login");
                }

                // Jobs are delayed 0, 3, 6 … seconds by row index.
                for (int i = 0; i < payload.Length; i++)
                {
                    //format payload : caseId#patientNik
                    var payloadSplit = payload[i].Split("#");
                    // The five-field layout: caseId#patientNik#encounterId#kategori#createdDate.
                    var caseId = payloadSplit[0];
                    var patientNik = payloadSplit[1];
                    var encounterId = payloadSplit[2];
                    var kategory = payloadSplit[3];
                    var createdDate = payloadSplit[4];
                    // Sent to SendSpecimenSatuSehat with the shared seven-argument order.
                    backgroundJobClient.Schedule<ISatuSehatService>(x => x.SendSpecimenSatuSehat(caseId, patientNik, nakesNik, encounterId, createdDate, createBy, kategory), TimeSpan.FromSeconds(3 * i));
                }
                // Logs the number of jobs queued for the specimen batch.
                logger.LogInformation($"[Satu Sehat] Kirim Specimen Bulk Background Process - Total : {payload.Length}");
                HttpContext.Session.SetString("responseMessage", $"Kirim Specimen Berjalan Dalam Background Process - Total : {payload.Length} Silahkan Refresh Berkala");

                // Redirects to the specimen list.
                return RedirectToAction("Specimen", "Pelayanan");

            }
            catch (ArgumentException ex)
            {
                // Warning-level logging for the validation messages.
                logger.LogWarning(ex, $"[Satu Sehat] Kirim Specimen Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"Specimen Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("Specimen", "Pelayanan");
            }
            catch (Exception ex)
            {
                // Error-level logging for any other exception.
                logger.LogError(ex, $"[Satu Sehat] Kirim Specimen Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"Specimen Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("Specimen", "Pelayanan");
            }
        }
        #endregion

        #region DiagnosticReport
        /// <summary>
        /// Diagnostic-report list page, queried even with empty filters.
        /// </summary>
        [HttpGet]
        [Route("{Controller}/diagnostic/report")]
        public async Task<IActionResult> DiagnosticReport(string dateRange = "", string status = "", string kategori = "")
        {
            sessionInit();


            // Uses the "diagnosticreport" key of the shared examination query.
            var result = await coreService.GetListErmPemeriksaan("diagnosticreport", dateRange, status, kategori);
            return View(result);
        }

        /// <summary>
        /// Bulk diagnostic-report send. Each row becomes one delayed job.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> KirimDiagnosticReportPost(string[] payload)
        {
            try
            {
                // An empty selection is reported and schedules nothing.
                if (payload.Length == 0)
                {
                    throw new ArgumentException("Silahkan pilih data yang akan dikirim");
                }
                // The claims are read once for the batch.
                var nakesNik = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "NakesNik").FirstOrDefault().Value;
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "UserBy").FirstOrDefault().Value;

                if (string.IsNullOrEmpty(nakesNik))
                {
                    throw new ArgumentException("NIK Nakes Tidak Ditemukan, Daftarkan terlebih dahulu pada akun login");
                }

                // The send order follows the row order through the 3·i second delay.
                for (int i = 0; i < payload.Length; i++)
                {
                    //format payload : caseId#patientNik
                    var payloadSplit = payload[i].Split("#");
                    // The five-field layout: caseId#patientNik#encounterId#kategori#createdDate.
                    var caseId = payloadSplit[0];
                    var patientNik = payloadSplit[1];
                    var encounterId = payloadSplit[2];
                    var kategory = payloadSplit[3];
                    var createdDate = payloadSplit[4];
                    // Sent to SendDiagnosticReportSatuSehat with the shared seven-argument order.
                    backgroundJobClient.Schedule<ISatuSehatService>(x => x.SendDiagnosticReportSatuSehat(caseId, patientNik, nakesNik, encounterId, createdDate, createBy, kategory), TimeSpan.FromSeconds(3 * i));
                }
                // Only the scheduled count is logged.
                logger.LogInformation($"[Satu Sehat] Kirim DiagnosticReport Bulk Background Process - Total : {payload.Length}");
                HttpContext.Session.SetString("responseMessage", $"Kirim DiagnosticReport Berjalan Dalam Background Process - Total : {payload.Length} Silahkan Refresh Berkala");

                // Redirects to the diagnostic-report list.
                return RedirectToAction("DiagnosticReport", "Pelayanan");

            }
            catch (ArgumentException ex)
            {
                // Validation messages are logged as warnings and shown with the DiagnosticReport
                // prefix.
                logger.LogWarning(ex, $"[Satu Sehat] Kirim DiagnosticReport Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"DiagnosticReport Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("DiagnosticReport", "Pelayanan");
            }
            catch (Exception ex)
            {
                // Other exceptions are logged as errors and shown with their message.
                logger.LogError(ex, $"[Satu Sehat] Kirim DiagnosticReport Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"DiagnosticReport Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("DiagnosticReport", "Pelayanan");
            }
        }
        #endregion

        #region episodeofcares
        /// <summary>
        /// Episode-of-care list page. The query runs with the filters as given.
        /// </summary>
        [HttpGet]
        [Route("{Controller}/episodeofcares/report")]
        public async Task<IActionResult> EpisodeOfCares(string dateRange = "", string status = "", string kategori = "")
        {
            sessionInit();


            // Uses the "episodeofcares" key of the shared examination query.
            var result = await coreService.GetListErmPemeriksaan("episodeofcares", dateRange, status, kategori);
            return View(result);
        }

        /// <summary>
        /// Bulk episode-of-care send, one delayed job per row.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> KirimEpisodeOfCaresReportPost(string[] payload)
        {
            try
            {
                // Nothing selected yields a message and no jobs.
                if (payload.Length == 0)
                {
                    throw new ArgumentException("Silahkan pilih data yang akan dikirim");
                }
                // A missing NakesNik claim ends in the general handler.
                var nakesNik = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "NakesNik").FirstOrDefault().Value;
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "UserBy").FirstOrDefault().Value;

                if (string.IsNullOrEmpty(nakesNik))
                {
                    throw new ArgumentException("NIK Nakes Tidak Ditemukan, Daftarkan terlebih dahulu pada akun login");
                }

                // Jobs are spaced three seconds apart.
                for (int i = 0; i < payload.Length; i++)
                {
                    //format payload : caseId#patientNik
                    var payloadSplit = payload[i].Split("#");
                    // The five-field layout: caseId#patientNik#encounterId#kategori#createdDate.
                    var caseId = payloadSplit[0];
                    var patientNik = payloadSplit[1];
                    var encounterId = payloadSplit[2];
                    var kategory = payloadSplit[3];
                    var createdDate = payloadSplit[4];
                    // Sent to SendEpisodeOfCaresReportSatuSehat with the shared seven-argument
                    // order.
                    backgroundJobClient.Schedule<ISatuSehatService>(x => x.SendEpisodeOfCaresReportSatuSehat(caseId, patientNik, nakesNik, encounterId, createdDate, createBy, kategory), TimeSpan.FromSeconds(3 * i));
                }
                // Logs the number of queued episode-of-care jobs.
                logger.LogInformation($"[Satu Sehat] Kirim episodeofcares Bulk Background Process - Total : {payload.Length}");
                HttpContext.Session.SetString("responseMessage", $"Kirim episodeofcares Berjalan Dalam Background Process - Total : {payload.Length} Silahkan Refresh Berkala");

                // The lowercase action name still reaches EpisodeOfCares, because ASP.NET Core
                // compares action route values case-insensitively when it builds the URL.
                return RedirectToAction("episodeofcares", "Pelayanan");

            }
            catch (ArgumentException ex)
            {
                // Validation messages are logged as warnings and shown to the user.
                logger.LogWarning(ex, $"[Satu Sehat] Kirim episodeofcares Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"episodeofcares Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("episodeofcares", "Pelayanan");
            }
            catch (Exception ex)
            {
                // Other exceptions are logged as errors. The redirect uses the same lowercase
                // action name.
                logger.LogError(ex, $"[Satu Sehat] Kirim episodeofcares Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"episodeofcares Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("episodeofcares", "Pelayanan");
            }
        }
        #endregion

        #region imagingstudy
        /// <summary>
        /// Imaging-study list page, queried even with empty filters.
        /// </summary>
        [HttpGet]
        [Route("{Controller}/imagingstudy/report")]
        public async Task<IActionResult> ImagingStudy(string dateRange = "", string status = "", string kategori = "")
        {
            sessionInit();

            // Uses the "imagingstudy" key of the shared examination query.
            var result = await coreService.GetListErmPemeriksaan("imagingstudy", dateRange, status, kategori);
            return View(result);
        }

        /// <summary>
        /// Bulk imaging-study send, one delayed job per selected row.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> KirimImagingStudyReportPost(string[] payload)
        {
            try
            {
                // An empty selection is reported without scheduling.
                if (payload.Length == 0)
                {
                    throw new ArgumentException("Silahkan pilih data yang akan dikirim");
                }
                // The claims are read once and shared by all rows.
                var nakesNik = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "NakesNik").FirstOrDefault().Value;
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "UserBy").FirstOrDefault().Value;

                if (string.IsNullOrEmpty(nakesNik))
                {
                    throw new ArgumentException("NIK Nakes Tidak Ditemukan, Daftarkan terlebih dahulu pada akun login");
                }

                // The delay grows by three seconds per row.
                for (int i = 0; i < payload.Length; i++)
                {
                    //format payload : caseId#patientNik
                    var payloadSplit = payload[i].Split("#");
                    // The five-field layout: caseId#patientNik#encounterId#kategori#createdDate.
                    var caseId = payloadSplit[0];
                    var patientNik = payloadSplit[1];
                    var encounterId = payloadSplit[2];
                    var kategory = payloadSplit[3];
                    var createdDate = payloadSplit[4];
                    // Sent to SendImagingStudyReportSatuSehat with the shared seven-argument
                    // order.
                    backgroundJobClient.Schedule<ISatuSehatService>(x => x.SendImagingStudyReportSatuSehat(caseId, patientNik, nakesNik, encounterId, createdDate, createBy, kategory), TimeSpan.FromSeconds(3 * i));
                }
                // Logs the number of jobs queued for imaging studies.
                logger.LogInformation($"[Satu Sehat] Kirim imagingstudy Bulk Background Process - Total : {payload.Length}");
                HttpContext.Session.SetString("responseMessage", $"Kirim imagingstudy Berjalan Dalam Background Process - Total : {payload.Length} Silahkan Refresh Berkala");

                // Redirects by the lowercase name. Action matching ignores case, so this resolves
                // to ImagingStudy.
                return RedirectToAction("imagingstudy", "Pelayanan");

            }
            catch (ArgumentException ex)
            {
                // Warning-level logging for the validation messages.
                logger.LogWarning(ex, $"[Satu Sehat] Kirim imagingstudy Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"imagingstudy Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("imagingstudy", "Pelayanan");
            }
            catch (Exception ex)
            {
                // Error-level logging for all other exceptions.
                logger.LogError(ex, $"[Satu Sehat] Kirim imagingstudy Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"imagingstudy Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("imagingstudy", "Pelayanan");
            }
        }
        #endregion

        #region immunization
        /// <summary>
        /// Immunization list page. The query runs with the filters as given.
        /// </summary>
        [HttpGet]
        [Route("{Controller}/immunization/report")]
        public async Task<IActionResult> Immunization(string dateRange = "", string status = "", string kategori = "")
        {
            sessionInit();


            // Uses the "immunization" key of the shared examination query.
            var result = await coreService.GetListErmPemeriksaan("immunization", dateRange, status, kategori);
            return View(result);
        }

        /// <summary>
        /// Bulk immunization send, the last of the five-field record types.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> KirimImmunizationReportPost(string[] payload)
        {
            try
            {
                // Nothing selected gives a message and no jobs.
                if (payload.Length == 0)
                {
                    throw new ArgumentException("Silahkan pilih data yang akan dikirim");
                }
                // The NakesNik claim is required. A missing claim throws into the general handler.
                var nakesNik = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "NakesNik").FirstOrDefault().Value;
                var createBy = httpContextAccessor.HttpContext.User.Claims.Where(h => h.Type == "UserBy").FirstOrDefault().Value;

                if (string.IsNullOrEmpty(nakesNik))
                {
                    throw new ArgumentException("NIK Nakes Tidak Ditemukan, Daftarkan terlebih dahulu pada akun login");
                }

                // The send order follows the row order, three seconds apart.
                for (int i = 0; i < payload.Length; i++)
                {
                    //format payload : caseId#patientNik
                    var payloadSplit = payload[i].Split("#");
                    // The five-field layout: caseId#patientNik#encounterId#kategori#createdDate.
                    var caseId = payloadSplit[0];
                    var patientNik = payloadSplit[1];
                    var encounterId = payloadSplit[2];
                    var kategory = payloadSplit[3];
                    var createdDate = payloadSplit[4];
                    // Sent to SendImmunizationReportSatuSehat with the shared seven-argument
                    // order.
                    backgroundJobClient.Schedule<ISatuSehatService>(x => x.SendImmunizationReportSatuSehat(caseId, patientNik, nakesNik, encounterId, createdDate, createBy, kategory), TimeSpan.FromSeconds(3 * i));
                }
                // Logs only how many immunization jobs were scheduled.
                logger.LogInformation($"[Satu Sehat] Kirim Immunization Bulk Background Process - Total : {payload.Length}");
                HttpContext.Session.SetString("responseMessage", $"Kirim Immunization Berjalan Dalam Background Process - Total : {payload.Length} Silahkan Refresh Berkala");

                // Redirects to the immunization list.
                return RedirectToAction("Immunization", "Pelayanan");

            }
            catch (ArgumentException ex)
            {
                // Validation messages are logged as warnings and shown with the Immunization
                // prefix.
                logger.LogWarning(ex, $"[Satu Sehat] Kirim Immunization Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"Immunization Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("Immunization", "Pelayanan");
            }
            catch (Exception ex)
            {
                // Any other exception is logged as an error and shown to the user with its
                // message.
                logger.LogError(ex, $"[Satu Sehat] Kirim Immunization Get Exception Error : {ex.Message}");
                HttpContext.Session.SetString("responseMessage", $"Immunization Gagal Didaftarkan : {ex.Message}");
                return RedirectToAction("Immunization", "Pelayanan");
            }
        }
        #endregion
    }
}
