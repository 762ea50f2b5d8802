/*
 * Builds a global SNMP config and posts it to the SNMP manager. CreateModelFromParams chooses a
 * builder by which inputs are filled, not by ParameterSetName: a community first, then a username,
 * then a piped Config, and otherwise an object that only enables or disables SNMP. Each builder
 * creates a new SnmpGlobalConfig without reading the current one, so any section it leaves out is
 * sent unset. WriteRight is false in every section built here.
 */
using System.Management.Automation;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using BriteLio.Powershell.Models;
using BriteLio.Transport.Models.SNMP;
using BriteLio.Transport.Models.SNMP.V1;
using BriteLio.Transport.Models.SNMP.V3;
using DalroTo.BriteLio.Powershell.Cmdlet;
using DalroTo.BriteLio.Powershell.Models;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.SNMP {
    /// <summary>
    /// Parameter sets: "enable" only toggles SNMP, "V1" and "V3" set credentials for that version,
    /// and "piped" takes a view model from Get-MibeZaSnmpGlobal.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "MibeZaSnmpGlobal")]
    public class SetSnmpGlobal : CmdletBase<SnmpGlobalConfig, Void> {

        public SetSnmpGlobal() : base("SnmpManager", "SetGlobalSnmpConfig") { }

        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "enable", Position = 0)]
        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "V1", Position = 0)]
        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "V3", Position = 0)]
        public bool EnableGlobalSnmp { get; set; } = false;

        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "V1", Position = 1)]
        public string Community { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "V3", Position = 2)]
        public string Username { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "V3", Position = 3)]
        public AuthenticationType AuthenticationType { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "V3", Position = 4)]
        public string AuthenticationPassphrase { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "V3", Position = 5)]
        public Privacy PrivacyType { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "V3", Position = 6)]
        public string PrivacyPassphrase { get; set; }

        // piped
        [Parameter(Mandatory = true, ValueFromPipeline = true, ParameterSetName = "piped", Position = 0)]
        public SnmpGlobalConfigViewModel Config { get; set; }

        protected override SnmpGlobalConfig CreateModelFromParams() {
            // Whitespace counts as absent. For example, -Community " " in the V1 set fails this
            // check and, with no username or Config, ends at the enable-only object.
            if (! string.IsNullOrWhiteSpace(Community)) {
                return buildV1GlobalConfig();
            }

            if (! string.IsNullOrWhiteSpace(Username)) {
                return buildV3GlobalConfig();
            }

            if (Config != null) {
                return buildFromPiped();
            }
            
            // Reached in the enable set, or when the given credentials are blank. Only IsActive is
            // set, so the version and both sections stay unset.
            return new SnmpGlobalConfig() {
                IsActive = EnableGlobalSnmp
            };
        }

        /// <summary>
        /// Unlike the manual builders, this fills both the V1 and V3 sections and keeps the piped
        /// SelectedSnmpVersion. Output from Get-MibeZaSnmpGlobal therefore goes back with the same
        /// fields it came with.
        /// </summary>
        private SnmpGlobalConfig buildFromPiped() {
            var v1Config = new SnmpV1Config() {
                WriteRight = false,
                Community = Config.Communitystring,
            };

            var v3Config = new SnmpV3Config() {
                Username = Config.Username,
                WriteRight = false,
                AuthenticationPassphrase = Config.AuthenticationPassphrase,
                EncryptionPassphrase = Config.PrivacyPassphrase,
                AuthenticationType = Config.AuthenticationType,
                PrivacyType = Config.PrivacyType
            };
            
            var result = new SnmpGlobalConfig() {
                IsActive = Config.EnableGlobalSnmp,
                SelectedVersion = Config.SelectedSnmpVersion,
                V1Config = v1Config,
                V3Config = v3Config
            };

            return result;
        }

        /// <summary>
        /// SelectedVersion is fixed to V3 and V1Config is left unset.
        /// </summary>
        private SnmpGlobalConfig buildV3GlobalConfig() {
            var result = new SnmpGlobalConfig() {
                IsActive = EnableGlobalSnmp,
                SelectedVersion = SnmpVersion.V3,
                V3Config = new SnmpV3Config() {
                    Username = Username,
                    AuthenticationType = AuthenticationType,
                    AuthenticationPassphrase = AuthenticationPassphrase,
                    EncryptionPassphrase = PrivacyPassphrase,
                    PrivacyType = PrivacyType,
                    WriteRight = false
                }
            };
            return result;
        }

        /// <summary>
        /// SelectedVersion is fixed to V1 and only V1Config is set.
        /// </summary>
        private SnmpGlobalConfig buildV1GlobalConfig() {

            var result = new SnmpGlobalConfig() {
                IsActive = EnableGlobalSnmp,
                SelectedVersion = SnmpVersion.V1,
                V1Config = new SnmpV1Config() {
                    WriteRight = false,
                    Community = Community
                }
            };
            return result;
        }

        /// <summary>
        /// Posts the built config. The method always returns null, whatever the reply contains.
        /// </summary>
        protected override async Task<Void> Execute(SnmpGlobalConfig param, CancellationToken ct) {
            var response = await FlurlClient
                .Request()
                .PostJsonAsync(param, cancellationToken: ct)
                .ReceiveJson<Void>();
            return null;
        }
    }
}
