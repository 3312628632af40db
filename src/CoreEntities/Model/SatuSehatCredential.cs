namespace CoreEntities.Model
{
    /// <summary>
    /// The hospital's one SatuSehat credential. AuthUrl and BaseUrl are the platform's addresses.
    /// </summary>
    public class SatuSehatCredential
    {
        public long Id { get; set; }
        public string? OrganizationId { get; set; }
        public string? ClientId { get; set; }
        public string? ClientSecret { get; set; }
        public string? Environment { get; set; }
        public string? AuthUrl { get; set; }
        public string? BaseUrl { get; set; }
    }
}
