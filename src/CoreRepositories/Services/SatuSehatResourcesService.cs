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

        private static readonly Dictionary<string, string> EncounterClass = new() { ["RJ"] = "AMB", ["RI"] = "IMP", ["IGD"] = "EMER" };

        /// <summary>
        /// Registers the visit as an Encounter in its room's Location and keeps its id on the visit.
        /// </summary>
        public Task<bool> SendEncounterToSatuSehat(string caseId, string patientNik, string nakesNik, string kategori, string createBy) => client.Send("encounter", caseId, kategori, createBy, async () =>
        {
            using var conn = db.Create();
            var visit = await conn.QueryFirstOrDefaultAsync(
                "SELECT k.VisitDate, r.Name, r.LocationSatuSehatId FROM kunjungan k LEFT JOIN ruangan r ON r.ActivityClass = k.ActivityClass WHERE k.CaseId = @caseId", new { caseId })
                ?? throw new ArgumentException($"Kunjungan {caseId} tidak ditemukan");
            if (!EncounterClass.TryGetValue(kategori, out var encounterClass))
            {
                throw new ArgumentException($"Kategori {kategori} tidak dikenal");
            }
            var patientId = await client.PatientId(patientNik);
            var practitionerId = await client.PractitionerId(nakesNik);
            var id = await client.Create(new
            {
                resourceType = "Encounter",
                identifier = new[] { new { system = $"http://sys-ids.kemkes.go.id/encounter/{client.OrganizationId}", value = caseId } },
                status = "arrived",
                @class = new { system = "http://terminology.hl7.org/CodeSystem/v3-ActCode", code = encounterClass },
                subject = new { reference = $"Patient/{patientId}" },
                participant = new[] { new { individual = new { reference = $"Practitioner/{practitionerId}" } } },
                period = new { start = (string)visit.VisitDate },
                location = new[] { new { location = new { reference = $"Location/{visit.LocationSatuSehatId}", display = (string?)visit.Name } } },
                serviceProvider = new { reference = $"Organization/{client.OrganizationId}" }
            });
            await conn.ExecuteAsync("UPDATE kunjungan SET EncounterSatuSehatId = @id WHERE CaseId = @caseId", new { id, caseId });
            return id;
        });

        public Task<bool> SendPharmacyDrug(string caseId, string createBy) => throw new NotImplementedException();

        public Task<bool> SendPharmacyDrugRequest(string caseId, string createBy, string patientNik, string nakesNik) => throw new NotImplementedException();

        public Task<bool> SendPharmacyDrugStatement(string caseId, string createBy, string patientNik, string nakesNik) => throw new NotImplementedException();

        public Task<bool> SendPharmacyDrugDispense(string caseId, string createBy, string patientNik, string nakesNik, string type) => throw new NotImplementedException();
    }
}
