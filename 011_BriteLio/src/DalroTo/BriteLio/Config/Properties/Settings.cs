namespace DalroTo.BriteLio.Config.Properties
{
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.Diagnostics;
    using DalroTo.BriteLio.Config.Hosting;

    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    public sealed class Settings : ApplicationSettingsBase, ISettings
    {
        private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());

        public static readonly ISettings Instance = defaultInstance;

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/dalroto/")]
        public string HubConfigFolderPath
        {
            get
            {
                return (string)this["HubConfigFolderPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/etc/init.d/networking")]
        public string SysNetworkInitFolderPath
        {
            get
            {
                return (string)this["SysNetworkInitFolderPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/etc/network/interfaces")]
        public string SysNetworkConfigPath
        {
            get
            {
                return (string)this["SysNetworkConfigPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("eth0")]
        public string NetworkInterface
        {
            get
            {
                return (string)this["NetworkInterface"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/tmp/firmware-update.tgz")]
        public string FirmwareUpdateBinaryPath
        {
            get
            {
                return (string)this["FirmwareUpdateBinaryPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/sbin/update-firmware")]
        public string FirmwareUpdateScriptPath
        {
            get
            {
                return (string)this["FirmwareUpdateScriptPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/sbin/reset2defaults")]
        public string FactoryResetScriptPath
        {
            get
            {
                return (string)this["FactoryResetScriptPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/etc/hostname")]
        public string SysHostnameConfigPath
        {
            get
            {
                return (string)this["SysHostnameConfigPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/etc/resolv.conf")]
        public string DebianResolverConfigPath
        {
            get
            {
                return (string)this["DebianResolverConfigPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/dalroto/config/nginx/ssl")]
        public string NginxCertificateDirPath
        {
            get
            {
                return (string)this["NginxCertificateDirPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/opt/version")]
        public string FirmwareVersionPath
        {
            get
            {
                return (string)this["FirmwareVersionPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/etc/thnuclnt/")]
        public string ThnuClientServiceConfigDirectory
        {
            get
            {
                return (string)this["ThnuClientServiceConfigDirectory"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("ezeep-1.0")]
        public string ThnuClntBackend
        {
            get
            {
                return (string)this["ThnuClntBackend"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/opt/version-thnuclnt")]
        public string ThnuClntVersionPath
        {
            get
            {
                return (string)this["ThnuClntVersionPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/etc/ntp.conf")]
        public string SysNtpConfigPath
        {
            get
            {
                return (string)this["SysNtpConfigPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/log/mibeza.log")]
        public string SyslogFilePath
        {
            get
            {
                return (string)this["SyslogFilePath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/dalroto/thnuclnt.counter.json")]
        public string ThnuClntCounterPath
        {
            get
            {
                return (string)this["ThnuClntCounterPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/dalroto/MibeZa.Token.json")]
        public string MibeZaTokenPath
        {
            get
            {
                return (string)this["MibeZaTokenPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/dalroto/config/tpzerod.conf")]
        public string TpZeroDConfPath
        {
            get
            {
                return (string)this["TpZeroDConfPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/dalroto/MibeZaPP/DalroTo.PersonalPrinting.FollowMe.Models.FollowMeConfig-default.config")]
        public string PPFollowMeConfigPath
        {
            get
            {
                return (string)this["PPFollowMeConfigPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/dalroto/MibeZaPP/tphubpp.default")]
        public string PPServiceDefaultPath
        {
            get
            {
                return (string)this["PPServiceDefaultPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/dalroto/ssl/")]
        public string HubCertificateFolderPath
        {
            get
            {
                return (string)this["HubCertificateFolderPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/lib/ntp/ntp.conf.dhcp")]
        public string SysNtpDhcpConfigPath
        {
            get
            {
                return (string)this["SysNtpDhcpConfigPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/dalroto/ssl/tmp/")]
        public string HubCertTempFolderPath
        {
            get
            {
                return (string)this["HubCertTempFolderPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/sbin/thnuconf_helper")]
        public string ThnuClntConfigHelperPath
        {
            get
            {
                return (string)this["ThnuClntConfigHelperPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/opt/version-tphubpp")]
        public string PPVersionPath
        {
            get
            {
                return (string)this["PPVersionPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/log/tphubpp.log")]
        public string PPActivityLogPath
        {
            get
            {
                return (string)this["PPActivityLogPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/etc/rsyslog.d/51-mibeza.conf")]
        public string SyslogConfPath
        {
            get
            {
                return (string)this["SyslogConfPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/etc/logrotate.conf")]
        public string LogRotateConfPath
        {
            get
            {
                return (string)this["LogRotateConfPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("https://hubupdate.example/1")]
        public string FirmwareUpdateDefaultUri
        {
            get
            {
                return (string)this["FirmwareUpdateDefaultUri"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/dalroto/config/wpa_supplicant/wpa_supplicant.conf")]
        public string WpaSupplicantPath
        {
            get
            {
                return (string)this["WpaSupplicantPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/dalroto/config/wpa_supplicant/client.pem")]
        public string WpaSupplicantClientCertPath
        {
            get
            {
                return (string)this["WpaSupplicantClientCertPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/dalroto/config/wpa_supplicant/client.key")]
        public string WpaSupplicantClientCertKeyPath
        {
            get
            {
                return (string)this["WpaSupplicantClientCertKeyPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/dalroto/config/wpa_supplicant/ca.pem")]
        public string WpaSupplicantRootCertPath
        {
            get
            {
                return (string)this["WpaSupplicantRootCertPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("60")]
        public int AutoAddInterval
        {
            get
            {
                return (int)this["AutoAddInterval"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("072f:223b")]
        public string CardReaderVendor
        {
            get
            {
                return (string)this["CardReaderVendor"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("scard")]
        public string CardReaderDriver
        {
            get
            {
                return (string)this["CardReaderDriver"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("2")]
        public int FirstFreeUsbPort
        {
            get
            {
                return (int)this["FirstFreeUsbPort"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/dalroto/config/stratodesk.conf")]
        public string StratoPath
        {
            get
            {
                return (string)this["StratoPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("5")]
        public int StratoRid
        {
            get
            {
                return (int)this["StratoRid"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("True")]
        public bool AllowLocalhost
        {
            get
            {
                return (bool)this["AllowLocalhost"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/dalroto/snmpd.conf")]
        public string SnmpdPath
        {
            get
            {
                return (string)this["SnmpdPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/etc/dhcp/dhclient.conf")]
        public string DhClientPath
        {
            get
            {
                return (string)this["DhClientPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/opt/version-stratodesk")]
        public string StratodeskVersionPath
        {
            get
            {
                return (string)this["StratodeskVersionPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("83886080")]
        public int MaxUpdateImageSize
        {
            get
            {
                return (int)this["MaxUpdateImageSize"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/run/thnuclntd")]
        public string ThnuClntdProcessDir
        {
            get
            {
                return (string)this["ThnuClntdProcessDir"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("5")]
        public int MaxFindPrinterSnmpCacheMinutes
        {
            get
            {
                return (int)this["MaxFindPrinterSnmpCacheMinutes"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/etc/ezeep/ezeep.conf")]
        public string EzeepConfigPath
        {
            get
            {
                return (string)this["EzeepConfigPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("60")]
        public int MaxFindPrinterAvahiCacheMinutes
        {
            get
            {
                return (int)this["MaxFindPrinterAvahiCacheMinutes"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("https://server.example/url")]
        public string EzeepServerAddress
        {
            get
            {
                return (string)this["EzeepServerAddress"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("https://account.example/oauth/pair/")]
        public string EzeepInitialServerAddress
        {
            get
            {
                return (string)this["EzeepInitialServerAddress"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("https://account.example/oauth/access_token/")]
        public string EzeepTokenServerAddress
        {
            get
            {
                return (string)this["EzeepTokenServerAddress"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("300")]
        public int EzeepTokenPollingTimeoutSec
        {
            get
            {
                return (int)this["EzeepTokenPollingTimeoutSec"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("1")]
        public int EzeepTokenPollingIntervalSec
        {
            get
            {
                return (int)this["EzeepTokenPollingIntervalSec"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("YOUR_CLIENT_ID")]
        public string EzeepClientIdentifier
        {
            get
            {
                return (string)this["EzeepClientIdentifier"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("printjobs:read")]
        public string EzeepScope
        {
            get
            {
                return (string)this["EzeepScope"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/etc/ezeep/ezeep.conf")]
        public string EzeepConfig
        {
            get
            {
                return (string)this["EzeepConfig"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("24")]
        public int EzeepJumperPin
        {
            get
            {
                return (int)this["EzeepJumperPin"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/sys/class/gpio/")]
        public string GpioBasePath
        {
            get
            {
                return (string)this["GpioBasePath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/dalroto/ezeep_token.csv")]
        public string ThnuClntTokenFile
        {
            get
            {
                return (string)this["ThnuClntTokenFile"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("YOUR_CLIENT_ID")]
        public string ThnuClntClientId
        {
            get
            {
                return (string)this["ThnuClntClientId"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/var/dalroto/PersonalPrinting.json")]
        public string PpIntern
        {
            get
            {
                return (string)this["PpIntern"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/opt/version-ezeep")]
        public string EzeepVersionPath
        {
            get
            {
                return (string)this["EzeepVersionPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/etc/default/ezhubgwclient")]
        public string EzHubGwPath
        {
            get
            {
                return (string)this["EzHubGwPath"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("2")]
        public int SessionTimeoutHours
        {
            get
            {
                return (int)this["SessionTimeoutHours"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("20")]
        public int AvahiTimeout
        {
            get
            {
                return (int)this["AvahiTimeout"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/etc/environment")]
        public string EtcEnvironment
        {
            get
            {
                return (string)this["EtcEnvironment"];
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("/opt/version-ezhubgwclient")]
        public string EzHubGwVersionPath
        {
            get
            {
                return (string)this["EzHubGwVersionPath"];
            }
        }

        private void SettingChangingEventHandler(object sender, SettingChangingEventArgs e)
        {
        }

        private void SettingsSavingEventHandler(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
    }
}
