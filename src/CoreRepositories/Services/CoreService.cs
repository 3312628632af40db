/*
 * Reads and writes the hospital database for the credential and list screens, opening a new
 * connection on each call. The list queries splice ListFilter's SQL fragments into their text and
 * bind its parameters, so each screen's key also decides which log rows mark a row sudah or belum.
 */
using CoreEntities.Model;
using CoreRepositories.Interfacases;
using Dapper;

namespace CoreRepositories.Services
{
    public class CoreService : ICoreService
    {
        private readonly DbConnectionFactory db;

        public CoreService(DbConnectionFactory db)
        {
            this.db = db;
        }

        /// <summary>
        /// Takes the lowest Id among the matching rows; with no match it returns null, which
        /// SatuSehatClient.SignIn turns into a failed send.
        /// </summary>
        public async Task<SatuSehatCredential?> GetCredentialSatuSehat(bool isActive)
        {
            using var conn = db.Create();
            return await conn.QueryFirstOrDefaultAsync<SatuSehatCredential>(
                "SELECT Id, OrganizationId, ClientId, ClientSecret, Environment, AuthUrl, BaseUrl FROM satusehat_credential WHERE IsActive = @isActive ORDER BY Id LIMIT 1",
                new { isActive });
        }

        /// <summary>
        /// isEdit picks an UPDATE by model.Id or an INSERT that ignores Id, and neither statement
        /// sets IsActive. The result is true when a row changed, so updating an unknown Id gives
        /// false.
        /// </summary>
        public async Task<bool> SaveCredentialSatuSehat(SatuSehatCredential model, bool isEdit)
        {
            using var conn = db.Create();
            var sql = isEdit
                ? "UPDATE satusehat_credential SET OrganizationId = @OrganizationId, ClientId = @ClientId, ClientSecret = @ClientSecret, Environment = @Environment, AuthUrl = @AuthUrl, BaseUrl = @BaseUrl WHERE Id = @Id"
                : "INSERT INTO satusehat_credential (OrganizationId, ClientId, ClientSecret, Environment, AuthUrl, BaseUrl) VALUES (@OrganizationId, @ClientId, @ClientSecret, @Environment, @AuthUrl, @BaseUrl)";
            return await conn.ExecuteAsync(sql, model) > 0;
        }

        /// <summary>
        /// Uses the key encounter, the module that SendEncounterToSatuSehat logs under. The LEFT
        /// JOIN keeps visits whose room is unknown and gives them a null Ruangan.
        /// </summary>
        public async Task<List<dynamic>> GetListKunjungan(string dateRange, string status, string kategori)
        {
            using var conn = db.Create();
            return (await conn.QueryAsync(
                $"SELECT k.CaseId, k.PatientNik, k.PatientName, r.Name AS Ruangan, k.Kategori, k.VisitDate, k.EncounterSatuSehatId, {ListFilter.Status} FROM kunjungan k LEFT JOIN ruangan r ON r.ActivityClass = k.ActivityClass WHERE {ListFilter.Where} ORDER BY k.VisitDate, k.CaseId",
                ListFilter.Params("encounter", dateRange, status, kategori))).ToList();
        }

        /// <summary>
        /// One row a visit that has history rows of the module type module, with those rows.
        /// </summary>
        public async Task<List<dynamic>> GetListRiwayatPenyakit(string dateRange, string status, string kategori, string module)
        {
            using var conn = db.Create();
            var parameters = ListFilter.Params("riwayatpenyakit", dateRange, status, kategori);
            parameters.Add("module", module);
            // group_concat joins each row's code and display with '; ', so rows (X1, Alpha) and
            // (X2, Beta) give 'X1 Alpha; X2 Beta'. A row with a null part yields null under || and
            // group_concat skips it.
            return (await conn.QueryAsync(
                $"SELECT k.CaseId, k.PatientNik, k.PatientName, k.Kategori, k.VisitDate, group_concat(rp.Code || ' ' || rp.Display, '; ') AS Riwayat, k.EncounterSatuSehatId, {ListFilter.Status} FROM riwayat_penyakit rp JOIN kunjungan k ON k.CaseId = rp.CaseId WHERE rp.ModuleType = @module AND {ListFilter.Where} GROUP BY k.CaseId ORDER BY k.VisitDate, k.CaseId",
                parameters)).ToList();
        }

        /// <summary>
        /// The examination records of the screen's key, with their visit's patient and Encounter id.
        /// </summary>
        public async Task<List<dynamic>> GetListErmPemeriksaan(string key, string dateRange, string status, string kategori)
        {
            using var conn = db.Create();
            // key is both the Module filter and the log key, and the result has one row per
            // examination record, not one per visit.
            return (await conn.QueryAsync(
                $"SELECT e.*, k.PatientNik, k.PatientName, k.Kategori, k.EncounterSatuSehatId, {ListFilter.Status} FROM erm_pemeriksaan e JOIN kunjungan k ON k.CaseId = e.CaseId WHERE e.Module = @logKey AND {ListFilter.Where} ORDER BY k.VisitDate, e.Id",
                ListFilter.Params(key, dateRange, status, kategori))).ToList();
        }

        public async Task<List<dynamic>> GetListActivityDrugByCaseId(string caseId)
        {
            using var conn = db.Create();
            return (await conn.QueryAsync("SELECT * FROM obat WHERE CaseId = @caseId ORDER BY Id", new { caseId })).ToList();
        }
    }
}
