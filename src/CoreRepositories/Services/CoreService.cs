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

        public async Task<SatuSehatCredential?> GetCredentialSatuSehat(bool isActive)
        {
            using var conn = db.Create();
            return await conn.QueryFirstOrDefaultAsync<SatuSehatCredential>(
                "SELECT Id, OrganizationId, ClientId, ClientSecret, Environment, AuthUrl, BaseUrl FROM satusehat_credential WHERE IsActive = @isActive ORDER BY Id LIMIT 1",
                new { isActive });
        }

        public async Task<bool> SaveCredentialSatuSehat(SatuSehatCredential model, bool isEdit)
        {
            using var conn = db.Create();
            var sql = isEdit
                ? "UPDATE satusehat_credential SET OrganizationId = @OrganizationId, ClientId = @ClientId, ClientSecret = @ClientSecret, Environment = @Environment, AuthUrl = @AuthUrl, BaseUrl = @BaseUrl WHERE Id = @Id"
                : "INSERT INTO satusehat_credential (OrganizationId, ClientId, ClientSecret, Environment, AuthUrl, BaseUrl) VALUES (@OrganizationId, @ClientId, @ClientSecret, @Environment, @AuthUrl, @BaseUrl)";
            return await conn.ExecuteAsync(sql, model) > 0;
        }

        public Task<List<dynamic>> GetListKunjungan(string dateRange, string status, string kategori) => throw new NotImplementedException();

        public Task<List<dynamic>> GetListRiwayatPenyakit(string dateRange, string status, string kategori, string module) => throw new NotImplementedException();

        public Task<List<dynamic>> GetListErmPemeriksaan(string key, string dateRange, string status, string kategori) => throw new NotImplementedException();

        public Task<List<dynamic>> GetListActivityDrugByCaseId(string caseId) => throw new NotImplementedException();
    }
}
