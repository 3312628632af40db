/*
 * Declares the lists and sends that SatuSehatService implements over SatuSehatClient. The list
 * methods take the same dateRange, status and kategori filters as ICoreService, with the screen's
 * key passed as module. Each send answers a bool and writes one log row whatever the outcome, so
 * the reason for a failure is read from the log.
 */
using CoreEntities.Model;

namespace CoreRepositories.Interfacases
{
    /// <summary>
    /// Lists and the sends of disease history and examination records. Each send returns true
    /// only when SatuSehat accepted it; every send is logged.
    /// </summary>
    public interface ISatuSehatService
    {
        /// <summary>
        /// All log rows, newest CreateDate first.
        /// </summary>
        Task<List<SatuSehatLog>> GetListSatuSehatLog();
        Task<List<dynamic>> GetListRuangan();
        Task<List<dynamic>> GetListCasesModuleDrug(string dateRange, string status, string kategori, string module);
        /// <summary>
        /// index reaches only the log message of a successful send, and an empty moduleType sends
        /// every history row of the case.
        /// </summary>
        Task<bool> SendRiwayatPenyakitToSatuSehat(string caseId, string patientNik, string nakesNik, string encounterSatuSehatId, string kategori, string moduleType, string createBy, int index);
        /// <summary>
        /// alergi becomes the boolean answer of a single questionnaire item.
        /// </summary>
        Task<bool> SendQuestionareSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, bool alergi, string createBy, string kategori);
        Task<bool> SendCareplanSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string tindakLanjut, string createdDate, string createBy, string kategori);
        /// <summary>
        /// Creates one resource for each non-blank value among alergiMakan, alergiUdara and
        /// alergiObat; if all three are blank the send fails.
        /// </summary>
        Task<bool> SendAlergyIntoleranceSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string alergi, string createdDate, string createBy, string kategori, string alergiMakan, string alergiUdara, string alergiObat);
        Task<bool> SendClinicalImpressionSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string diagnosaPrimer, string createdDate, string createBy, string kategori, string keluhanUtama);
        Task<bool> SendResumeDietSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori);
        /// <summary>
        /// From here on, each send creates one resource per coded examination item of the case and
        /// fails when the case has none.
        /// </summary>
        Task<bool> SendProcedureSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori);
        Task<bool> SendServiceRequestSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori);
        Task<bool> SendSpecimenSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori);
        Task<bool> SendDiagnosticReportSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori);
        Task<bool> SendEpisodeOfCaresReportSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori);
        Task<bool> SendImagingStudyReportSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori);
        Task<bool> SendImmunizationReportSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori);
    }
}
