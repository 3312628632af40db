namespace CoreRepositories.Interfacases
{
    /// <summary>
    /// Sends rooms, visits and pharmacy records. Each send returns true only when SatuSehat
    /// accepted it; every send is logged.
    /// </summary>
    public interface ISatuSehatResourcesService
    {
        Task<bool> SendRoomLocation(string activityClass, string createBy);
        Task<bool> SendEncounterToSatuSehat(string caseId, string patientNik, string nakesNik, string kategori, string createBy);
        Task<bool> SendPharmacyDrug(string caseId, string createBy);
        Task<bool> SendPharmacyDrugRequest(string caseId, string createBy, string patientNik, string nakesNik);
        Task<bool> SendPharmacyDrugStatement(string caseId, string createBy, string patientNik, string nakesNik);
        Task<bool> SendPharmacyDrugDispense(string caseId, string createBy, string patientNik, string nakesNik, string type);
    }
}
