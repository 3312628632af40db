using CoreRepositories.Interfacases;
using Dapper;

namespace CoreRepositories.Services
{
    public class SatuSehatResourcesService : ISatuSehatResourcesService
    {
        private readonly DbConnectionFactory db;
        private readonly SatuSehatClient client;

        public SatuSehatResourcesService(DbConnectionFactory db, SatuSehatClient client)
        {
            this.db = db;
            this.client = client;
        }

        /// <summary>
        /// Registers the room as a Location and keeps its id on the room.
        /// </summary>
        public Task<bool> SendRoomLocation(string activityClass, string createBy) => client.Send("location", activityClass, null, createBy, async () =>
        {
            using var conn = db.Create();
            var name = await conn.QueryFirstOrDefaultAsync<string>("SELECT Name FROM ruangan WHERE ActivityClass = @activityClass", new { activityClass })
                ?? throw new ArgumentException($"Ruangan {activityClass} tidak ditemukan");
            var id = await client.Create(new
            {
                resourceType = "Location",
                identifier = new[] { new { system = $"http://sys-ids.kemkes.go.id/location/{client.OrganizationId}", value = activityClass } },
                status = "active",
                name,
                mode = "instance",
                managingOrganization = new { reference = $"Organization/{client.OrganizationId}" }
            });
            await conn.ExecuteAsync("UPDATE ruangan SET LocationSatuSehatId = @id WHERE ActivityClass = @activityClass", new { id, activityClass });
            return id;
        });

        public Task<bool> SendEncounterToSatuSehat(string caseId, string patientNik, string nakesNik, string kategori, string createBy) => throw new NotImplementedException();

        public Task<bool> SendPharmacyDrug(string caseId, string createBy) => throw new NotImplementedException();

        public Task<bool> SendPharmacyDrugRequest(string caseId, string createBy, string patientNik, string nakesNik) => throw new NotImplementedException();

        public Task<bool> SendPharmacyDrugStatement(string caseId, string createBy, string patientNik, string nakesNik) => throw new NotImplementedException();

        public Task<bool> SendPharmacyDrugDispense(string caseId, string createBy, string patientNik, string nakesNik, string type) => throw new NotImplementedException();
    }
}
