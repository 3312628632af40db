using CoreEntities.Model;

namespace CoreRepositories.Interfacases
{
    /// <summary>
    /// Reads the hospital's records. The lists take dateRange "yyyy-MM-dd - yyyy-MM-dd", status
    /// "belum" / "sudah" and kategori "RJ" / "RI" / "IGD"; an empty filter is not applied.
    /// </summary>
    public interface ICoreService
    {
        Task<SatuSehatCredential?> GetCredentialSatuSehat(bool isActive);
        Task<bool> SaveCredentialSatuSehat(SatuSehatCredential model, bool isEdit);
        Task<List<dynamic>> GetListKunjungan(string dateRange, string status, string kategori);
        Task<List<dynamic>> GetListRiwayatPenyakit(string dateRange, string status, string kategori, string module);
        Task<List<dynamic>> GetListErmPemeriksaan(string key, string dateRange, string status, string kategori);
        Task<List<dynamic>> GetListActivityDrugByCaseId(string caseId);
    }
}
