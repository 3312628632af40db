using CoreRepositories.Interfacases;

namespace CoreRepositories.Services
{
    public class SatuSehatResourcesService : ISatuSehatResourcesService
    {
        private readonly DbConnectionFactory db;

        public SatuSehatResourcesService(DbConnectionFactory db)
        {
            this.db = db;
        }

        public Task<bool> SendRoomLocation(string activityClass, string createBy) => throw new NotImplementedException();

        public Task<bool> SendEncounterToSatuSehat(string caseId, string patientNik, string nakesNik, string kategori, string createBy) => throw new NotImplementedException();

        public Task<bool> SendPharmacyDrug(string caseId, string createBy) => throw new NotImplementedException();

        public Task<bool> SendPharmacyDrugRequest(string caseId, string createBy, string patientNik, string nakesNik) => throw new NotImplementedException();

        public Task<bool> SendPharmacyDrugStatement(string caseId, string createBy, string patientNik, string nakesNik) => throw new NotImplementedException();

        public Task<bool> SendPharmacyDrugDispense(string caseId, string createBy, string patientNik, string nakesNik, string type) => throw new NotImplementedException();
    }
}
