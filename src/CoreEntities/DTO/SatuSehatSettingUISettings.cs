namespace CoreEntities.DTO
{
    /// <summary>
    /// Bound from the "SatuSehatSettingUISettings" section of appsettings.json.
    /// </summary>
    public class SatuSehatSettingUISettings
    {
        public string LoginAppName { get; set; } = string.Empty;
    }
}
