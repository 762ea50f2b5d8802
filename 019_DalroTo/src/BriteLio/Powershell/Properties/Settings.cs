using System;
using System.Configuration;

namespace BriteLio.Powershell.Properties
{
    /// <summary>
    /// The module's per-user settings. Values not stored for the user take the defaults below; a value
    /// set through Settings.Default holds for the process.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Language of the module's messages: "en" or "de".
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("en")]
        public string Language { get => (string)this[nameof(Language)]; set => this[nameof(Language)] = value; }

        /// <summary>
        /// "none", "system", "default" or the address of a proxy.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("none")]
        public string Proxy { get => (string)this[nameof(Proxy)]; set => this[nameof(Proxy)] = value; }

        /// <summary>
        /// Seconds to wait for devices to answer a discovery.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("5")]
        public ushort Timeout { get => (ushort)this[nameof(Timeout)]; set => this[nameof(Timeout)] = value; }

        /// <summary>
        /// The port hubs take discovery requests on, by multicast and broadcast (the device finder's
        /// McReqPort); requests are also sent from it.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("18201")]
        public int DiscoveryPort { get => (int)this[nameof(DiscoveryPort)]; set => this[nameof(DiscoveryPort)] = value; }

        /// <summary>
        /// The multicast group hubs take discovery requests on (the device finder's McAddress).
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("239.255.18.201")]
        public string DiscoveryMcAddress { get => (string)this[nameof(DiscoveryMcAddress)]; set => this[nameof(DiscoveryMcAddress)] = value; }

        /// <summary>
        /// A ServerCertificateOption: 0 declines an untrusted hub certificate, 1 accepts any.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public ushort ServerCertificateOption { get => (ushort)this[nameof(ServerCertificateOption)]; set => this[nameof(ServerCertificateOption)] = value; }

        /// <summary>
        /// The client the login tool signs in as (its --appid).
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("BriteLio.Powershell")]
        public string EzpClientId { get => (string)this[nameof(EzpClientId)]; set => this[nameof(EzpClientId)] = value; }

        /// <summary>
        /// Address of the cloud's connector list: here the connector API stand-in of stubs/CloudStandIns.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("http://127.0.0.1:18301/connectors/")]
        public string EzpConnectorApi { get => (string)this[nameof(EzpConnectorApi)]; set => this[nameof(EzpConnectorApi)] = value; }

        /// <summary>
        /// Folder of the connector and token caches; environment variables are expanded. %LOCALAPPDATA%
        /// is the user's local application data folder, also where that variable is not set (Linux).
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("%LOCALAPPDATA%/ezeep")]
        public string EzpCacheDir { get => ((string)this[nameof(EzpCacheDir)]).Replace("%LOCALAPPDATA%", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)); set => this[nameof(EzpCacheDir)] = value; }

        [UserScopedSetting, DefaultSettingValue("connectors.json")]
        public string EzpSessionCacheFileName { get => (string)this[nameof(EzpSessionCacheFileName)]; set => this[nameof(EzpSessionCacheFileName)] = value; }

        [UserScopedSetting, DefaultSettingValue("token.json")]
        public string EzpTokenFileName { get => (string)this[nameof(EzpTokenFileName)]; set => this[nameof(EzpTokenFileName)] = value; }

        /// <summary>
        /// The login tool, relative to the module's folder; environment variables are expanded. Here
        /// the script beside the module that runs the built login tool (007) under Mono.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("dalralia-login.sh")]
        public string EzpLoginToolPath { get => (string)this[nameof(EzpLoginToolPath)]; set => this[nameof(EzpLoginToolPath)] = value; }
    }
}
