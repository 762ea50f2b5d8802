using System.Configuration;

namespace DalroTo.LorriVel.Properties
{
    /// <summary>
    /// The finder's settings. The values given here are the defaults; the program's .config file
    /// may override them. Hubs listen for requests on the multicast group McAddress at McReqPort
    /// and on broadcast at BcReqPort, and answer to the sender, which listens on McRcvPort.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [ApplicationScopedSetting]
        [DefaultSettingValue("239.255.18.201")]
        public string McAddress => (string)this[nameof(McAddress)];

        [ApplicationScopedSetting]
        [DefaultSettingValue("18201")]
        public int McReqPort => (int)this[nameof(McReqPort)];

        [ApplicationScopedSetting]
        [DefaultSettingValue("18201")]
        public int BcReqPort => (int)this[nameof(BcReqPort)];

        [ApplicationScopedSetting]
        [DefaultSettingValue("18202")]
        public int McRcvPort => (int)this[nameof(McRcvPort)];

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://help.example/finder")]
        public string HelpUri => (string)this[nameof(HelpUri)];
    }
}
