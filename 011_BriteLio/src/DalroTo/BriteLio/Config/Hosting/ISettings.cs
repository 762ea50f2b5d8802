/*
 * Read-only host configuration: file and directory paths for system services and bundled
 * components, plus numeric limits, intervals, timeouts, pin numbers and flags. Every member is
 * get-only, so consumers can read these values but cannot change them through this interface.
 */
namespace DalroTo.BriteLio.Config.Hosting
{
    public interface ISettings
    {
        /// <summary>
        /// Interval for automatic adding; its name carries no unit, unlike the Sec, Minutes and
        /// Hours settings further down.
        /// </summary>
        int AutoAddInterval { get; }

        string SyslogFilePath { get; }
        string SyslogConfPath { get; }
        string DebianResolverConfigPath { get; }
        string FactoryResetScriptPath { get; }
        string FirmwareUpdateDefaultUri { get; }
        string FirmwareUpdateBinaryPath { get; }
        string FirmwareUpdateScriptPath { get; }
        string FirmwareVersionPath { get; }
        string HubConfigFolderPath { get; }
        string HubCertificateFolderPath { get; }
        string HubCertTempFolderPath { get; }
        string LogRotateConfPath { get; }
        string NetworkInterface { get; }
        string NginxCertificateDirPath { get; }
        string PPFollowMeConfigPath { get; }
        string PPServiceDefaultPath { get; }
        string PPVersionPath { get; }

        string PPActivityLogPath { get; }
        string SysHostnameConfigPath { get; }
        string SysNetworkConfigPath { get; }
        string SysNtpConfigPath { get; }
        string SysNtpDhcpConfigPath { get; }
        string ThnuClientServiceConfigDirectory { get; }
        string ThnuClntCounterPath { get; }
        string ThnuClntVersionPath { get; }
        string MibeZaTokenPath { get; }
        string TpZeroDConfPath { get; }
        string ThnuClntConfigHelperPath { get; }
        string WpaSupplicantPath { get; }
        string WpaSupplicantClientCertPath { get; }
        string WpaSupplicantClientCertKeyPath { get; }
        string WpaSupplicantRootCertPath { get; }
        string CardReaderVendor { get; }
        string CardReaderDriver { get; }
        int FirstFreeUsbPort { get; }
        bool AllowLocalhost { get; }

        string StratoPath { get; }

        int StratoRid { get; }

        string SnmpdPath { get; }

        string DhClientPath { get; }

        string StratodeskVersionPath { get; }

        /// <summary>
        ///     Maximum size of the uploaded firmware file
        /// </summary>
        int MaxUpdateImageSize { get; }

        string ThnuClntdProcessDir { get; }

        /// <summary>
        /// Separate cache lifetimes in minutes for SNMP and Avahi discovery results, so each source
        /// can have its own limit.
        /// </summary>
        int MaxFindPrinterSnmpCacheMinutes { get; }
        int MaxFindPrinterAvahiCacheMinutes { get; }

        string EzeepConfigPath { get; }

        string EzeepInitialServerAddress { get; }

        string EzeepTokenServerAddress { get; }

        /// <summary>
        /// Timeout and interval for ezeep token polling, both in seconds as their names say; for
        /// example 60 and 5 would leave room for about 12 polls.
        /// </summary>
        int EzeepTokenPollingTimeoutSec { get; }

        int EzeepTokenPollingIntervalSec { get; }

        string EzeepScope { get; }

        string EzeepClientIdentifier { get; }

        string EzeepConfig { get; }

        /// <summary>
        /// Pin number for the ezeep jumper; IHost.ReadPin takes such a pin number and returns true
        /// when the pin is HIGH.
        /// </summary>
        int EzeepJumperPin { get; }
        string GpioBasePath { get; }

        /// <summary>
        /// Session timeout, in hours.
        /// </summary>
        int SessionTimeoutHours { get; }
        
        string ThnuClntBackend { get; }
        string ThnuClntTokenFile { get; }
        string ThnuClntClientId { get; }

        string EzeepVersionPath { get; }

        string EzHubGwPath { get; }

        /// <summary>
        /// Avahi timeout; its name carries no unit.
        /// </summary>
        int AvahiTimeout { get; }

        string EtcEnvironment { get; }
        string EzHubGwVersionPath { get; }
    }
}
