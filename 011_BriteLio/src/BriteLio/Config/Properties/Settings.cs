/*
 * Holds the application's configuration values as settable properties. VerifyMembers uses
 * reflection to check that none of them was left null, logs the names of unset ones and throws if
 * any are found. The empty check runs before the platform check, so a missing value ends
 * verification before the platform step.
 */
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using System;
using System.Linq;
using System.Reflection;

namespace BriteLio.Config.Properties
{
    public sealed class Settings
        : ISettings
    {
        /// <summary>
        /// Integer and boolean settings are never reported as missing, since their boxed values are
        /// non-null; a zero left by an unset value passes verification.
        /// </summary>
        public int AutoAddInterval { get; set; }
        public string SyslogFilePath { get; set; }
        public string ExternalSyslogFilePath { get; set; }
        public string ExternalSyslogAdditionalFileNames { get; set;}
        public string SyslogConfPath { get; set; }
        public string DebianResolverConfigPath { get; set; }
        public string FactoryResetScriptPath { get; set; }

        public string FirmwareUpdateDefaultUri { get; set; }
        public string FirmwareUpdateVersionsJsonUri { get; set; }
        public string FirmwareUpdateVersionsCachePath { get; set; }
        public string FirmwareUpdateBinaryPath { get; set; }
        public string FirmwareUpdateScriptPath { get; set; }
        public string FirmwareVersionPath { get; set; }

        /// <summary>
        /// The SSL config backend appends a file name to this path by plain concatenation, so the
        /// value needs a trailing separator or the file name merges into the last folder name.
        /// </summary>
        public string HubConfigFolderPath { get; set; }
        public string HubCertificateFolderPath { get; set; }
        public string HubCertTempFolderPath { get; set; }

        public string LogRotateConfPath { get; set; }

        public string NginxCertificateDirPath { get; set; }

        public string PPFollowMeConfigPath { get; set; }
        public string PPServiceDefaultPath { get; set; }
        public string PPVersionPath { get; set; }
        public string PPActivityLogPath { get; set; }

        public string SysHostnameConfigPath { get; set; }
        /// <summary>
        /// RestartNetwork flushes the addresses of the interface named here before it restarts
        /// networking.
        /// </summary>
        public string SysNetworkInterface { get; set; }
        public string SysNetworkConfigPath { get; set; }
        public string SysNetworkCertCA { get; set; }
        public string SysNetworkCertClient { get; set; }
        public string SysNetworkCertClientKey { get; set; }
        public string SysNtpConfigPath { get; set; }

        public string ThnuClientServiceConfigDirectory { get; set; }
        public string ThnuClntCounterPath { get; set; }
        public string ThnuClntVersionPath { get; set; }

        public string MibeZaTokenPath { get; set; }
        public string TpZeroDConfPath { get; set; }

        // Strings 
        public string CardReaderVendor { get; set; }
        public string CardReaderDriver { get; set; }

        public int FirstFreeUsbPort { get; set; }

        public bool AllowLocalhost { get; set; }

        public string StratoPath { get; set; }
        public int StratoRid { get; set; }
        public string SnmpdPath { get; set; }
        public int SnmpPort { get; set; }
        public string StratodeskVersionPath { get; set; }
        public string ThnuClntdProcessDir { get; set; }

        public int MaxFindPrinterSnmpCacheMinutes { get; set; }
        public int AvahicacheMaximumUsetime { get; set; }

        public string EzeepConfigPath { get; set; }

        public int EzeepTokenPollingTimeoutSec { get; set; }

        public int EzeepTokenPollingIntervalSec { get; set; }

        public string EzeepConfig { get; set; }

        public int EzeepJumperPin1 { get; set; }

        public int EzeepJumperPin2 { get; set; }

        public string GpioBasePath { get; set; }

        public string ThnuClntBackend { get; set; }

        public string ThnuClntTokenFile { get; set; }

        public string EzeepVersionPath { get; set; }
        public string FennovioDriverListPath { get; set; }
        public int FennovioJumperPin { get; set; }
        public string EzHubGwPath { get; set; }
        public int AvahiTimeout { get; set; }
        public string EtcEnvironment { get; set; }
        public string EzHubGwVersionPath { get; set; }

        public int SessionTimeoutHours { get; set; }

        public string TPTestNetworkManagerconfig { get; set; }

        public string PromtailConfFolderPath { get; set; }

        public string PromtailEnabledMarker { get; set; }
        public string LokiPushURL { get; set; }

        public int WlanAccessPointLifetimeMinutes { get; set; }

        public void VerifyMembers(ILogHandler log = null)
        {
            CheckForEmptyFields(log);
            CheckForPlatform(log);
        }

        private void CheckForPlatform(ILogHandler log = null)
        {
        }

        /// <summary>
        /// GetFields and GetProperties called without flags return only public members, so the
        /// check covers public fields and the public properties declared here. Only a null counts
        /// as missing; an empty string passes.
        /// </summary>
        private void CheckForEmptyFields(ILogHandler log = null)
        {
            var fieldsNull = GetType().GetFields()
                .Where(f => f.GetValue(this) == null)
                .Select(f => f.Name);

            var propertiesNull = GetType().GetProperties()
                .Where(m => m.GetValue(this) == null)
                .Select(m => m.Name);

            // ToArray makes the lazy queries run once, so the reflection reads happen here and
            // both the Any test and the join use the same snapshot.
            var emptyConfiguration = fieldsNull.Concat(propertiesNull).ToArray();

            if (!emptyConfiguration.Any()) return;

            log?.Error("empty settings detected");
            var emptyFields = string.Join(", ", emptyConfiguration);
            log?.Error(emptyFields);

            // The joined names become the exception's parameter name; for example, unset
            // SyslogFilePath and SnmpdPath give "SyslogFilePath, SnmpdPath". The throw happens
            // even without a log handler, which only silences the two error lines.
            throw new ArgumentNullException(emptyFields);
        }
    }
}
