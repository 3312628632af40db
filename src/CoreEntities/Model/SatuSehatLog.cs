namespace CoreEntities.Model
{
    /// <summary>
    /// One send to SatuSehat. Module is the screen's key, CaseId the case or room sent.
    /// </summary>
    public class SatuSehatLog
    {
        public long Id { get; set; }
        public string Module { get; set; } = string.Empty;
        public string CaseId { get; set; } = string.Empty;
        public string? Kategori { get; set; }
        public string? SatuSehatId { get; set; }
        public bool IsSuccess { get; set; }
        public string? Message { get; set; }
        public string? CreateBy { get; set; }
        public string CreateDate { get; set; } = string.Empty;
    }
}
