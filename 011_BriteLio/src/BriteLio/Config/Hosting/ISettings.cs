/*
 * Read-only settings for the device: file and folder paths, URIs, ports, GPIO pin numbers,
 * intervals and timeouts, grouped loosely by subsystem. Most members are get-only, but the last
 * four properties also have setters. VerifyMembers takes an optional log handler.
 */
using BriteLio.Common.Logging;

namespace BriteLio.Config.Hosting
{
    public interface ISettings
    {
        /// <summary>
        /// No unit is given in this name, unlike the members ending in Minutes, Hours or Sec.
        /// </summary>
        int AutoAddInterval { get; }
        bool AllowLocalhost { get; }

		string SyslogFilePath { get; }
		string ExternalSyslogFilePath { get; }
		string ExternalSyslogAdditionalFileNames { get; }
		string SyslogConfPath { get; }
		string DebianResolverConfigPath { get; }

		string FactoryResetScriptPath { get; }

		string FirmwareUpdateDefaultUri { get; }
		string FirmwareUpdateVersionsJsonUri { get; }
		string FirmwareUpdateVersionsCachePath { get; }
		string FirmwareUpdateBinaryPath { get; }
		string FirmwareUpdateScriptPath { get; }
		string FirmwareVersionPath { get; }

		string HubConfigFolderPath { get; }
		string HubCertificateFolderPath { get; }
		string HubCertTempFolderPath { get; }

		string LogRotateConfPath { get; }

		string SysNetworkInterface { get; }

		string NginxCertificateDirPath { get; }
		string PPFollowMeConfigPath { get; }
		string PPServiceDefaultPath { get; }
		string PPVersionPath { get; }
		string PPActivityLogPath { get; }

		string SysHostnameConfigPath { get; }
		string SysNetworkConfigPath { get; }
		string SysNetworkCertCA { get; }
		string SysNetworkCertClient { get; }
		string SysNetworkCertClientKey { get; }
		string SysNtpConfigPath { get; }

		string ThnuClientServiceConfigDirectory { get; }
		string ThnuClntCounterPath { get; }
		string ThnuClntVersionPath { get; }

		string MibeZaTokenPath { get; }
		string TpZeroDConfPath { get; }

		string CardReaderVendor { get; }
		string CardReaderDriver { get; }
		int FirstFreeUsbPort {get;}

		string StratoPath { get; }
		int StratoRid { get; }

		string SnmpdPath { get; }
		/// <summary>
		/// The UDP port printers are read on over SNMP (161).
		/// </summary>
		int SnmpPort { get; }

		string StratodeskVersionPath { get; }

		string ThnuClntdProcessDir { get; }

        /// <summary>
        /// Units are carried in the names here: minutes for the SNMP cache, and milliseconds or
        /// seconds are not implied for AvahicacheMaximumUsetime.
        /// </summary>
        int MaxFindPrinterSnmpCacheMinutes { get; }

        int AvahicacheMaximumUsetime { get; }

		string EzeepConfigPath { get; }
		/// <summary>
		/// Both polling values are in seconds, as their names state.
		/// </summary>
		int EzeepTokenPollingTimeoutSec { get; }

		int EzeepTokenPollingIntervalSec { get; }

        string EzeepConfig { get; }

		/// <summary>
		/// Pin numbers are ints, which matches the parameter of IGpio.ReadPin.
		/// </summary>
		int EzeepJumperPin1 { get; }
		int EzeepJumperPin2 { get; }
		string GpioBasePath { get; }

		int SessionTimeoutHours { get; }

		string ThnuClntBackend { get; }
		string ThnuClntTokenFile { get; }

		string EzeepVersionPath { get; }
		string FennovioDriverListPath { get; }
		int FennovioJumperPin { get; }

		string EzHubGwPath { get; }

		int AvahiTimeout { get; }

		string EtcEnvironment { get; }
        string EzHubGwVersionPath { get; }
        string TPTestNetworkManagerconfig { get; }
        /// <summary>
        /// These four members have setters, unlike every other property here, so callers holding an
        /// ISettings can change them at run time.
        /// </summary>
        string PromtailConfFolderPath { get; set; }
        string PromtailEnabledMarker { get; set; }
        string LokiPushURL { get; set; }
        int WlanAccessPointLifetimeMinutes { get; set; }

        /// <summary>
        /// log defaults to null, so callers may leave it out.
        /// </summary>
        void VerifyMembers(ILogHandler log = null);
    }
}
