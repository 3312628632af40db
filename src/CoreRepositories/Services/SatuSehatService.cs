using CoreEntities.Model;
using CoreRepositories.Interfacases;
using Dapper;

namespace CoreRepositories.Services
{
    public class SatuSehatService : ISatuSehatService
    {
        private readonly DbConnectionFactory db;

        public SatuSehatService(DbConnectionFactory db)
        {
            this.db = db;
        }

        public async Task<List<SatuSehatLog>> GetListSatuSehatLog()
        {
            using var conn = db.Create();
            return (await conn.QueryAsync<SatuSehatLog>("SELECT * FROM satusehat_log ORDER BY CreateDate DESC, Id DESC")).ToList();
        }

        public async Task<List<dynamic>> GetListRuangan()
        {
            using var conn = db.Create();
            return (await conn.QueryAsync("SELECT ActivityClass, Name, LocationSatuSehatId FROM ruangan ORDER BY ActivityClass")).ToList();
        }

        public Task<List<dynamic>> GetListCasesModuleDrug(string dateRange, string status, string kategori, string module) => throw new NotImplementedException();

        public Task<bool> SendRiwayatPenyakitToSatuSehat(string caseId, string patientNik, string nakesNik, string encounterSatuSehatId, string kategori, string moduleType, string createBy, int index) => throw new NotImplementedException();

        public Task<bool> SendQuestionareSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, bool alergi, string createBy, string kategori) => throw new NotImplementedException();

        public Task<bool> SendCareplanSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string tindakLanjut, string createdDate, string createBy, string kategori) => throw new NotImplementedException();

        public Task<bool> SendAlergyIntoleranceSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string alergi, string createdDate, string createBy, string kategori, string alergiMakan, string alergiUdara, string alergiObat) => throw new NotImplementedException();

        public Task<bool> SendClinicalImpressionSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string diagnosaPrimer, string createdDate, string createBy, string kategori, string keluhanUtama) => throw new NotImplementedException();

        public Task<bool> SendResumeDietSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori) => throw new NotImplementedException();

        public Task<bool> SendProcedureDietSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori) => throw new NotImplementedException();

        public Task<bool> SendServiceRequestSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori) => throw new NotImplementedException();

        public Task<bool> SendSpecimenSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori) => throw new NotImplementedException();

        public Task<bool> SendDiagnosticReportSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori) => throw new NotImplementedException();

        public Task<bool> SendEpisodeOfCaresReportSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori) => throw new NotImplementedException();

        public Task<bool> SendImagingStudyReportSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori) => throw new NotImplementedException();

        public Task<bool> SendImmunizationReportSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori) => throw new NotImplementedException();
    }
}
