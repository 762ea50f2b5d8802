namespace BriteLio.Transport.Models.Maintenance
{
    /// <summary>
    /// Carries a restart flag, two feature flags and several string fields. ConfigurationBackup
    /// includes it under its Maintenance property.
    /// </summary>
    class SystemStatus : ModelBase
    {
        public bool IsRestarting { get; set; }

        public bool IsEzeep { get; set; }

        public bool IsFennovio { get; set; }

        public string Firmware { get; set; }

        public string Frontend { get; set; }

        public string ThnuClnt { get; set; }

        public string PersonalPrinting { get; set; }

        public string StratodeskClient { get; set; }

        public string EzeepClient { get; set; }

        public string EzHubGwClient { get; set; }
    }
}
