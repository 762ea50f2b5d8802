/*
 * PowerShell cmdlets for SNMP settings and printer SNMP status, each built on the generic
 * CmdletBase. The two Set cmdlets build an SnmpAgentConfig and post it to the SnmpAgent
 * controller. They take that config either from individual parameters or from a piped view model.
 * The status cmdlet looks up one printer in the printer configuration returned by GetOrigin and
 * posts it to PrinterMonitoring. It then sorts the returned codes into Error, Warning or OK and
 * writes a view model. The last cmdlet loads one printer by index or by name and flattens its SNMP
 * config into a view model, filling in defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using Flurl;
using Flurl.Http;
using DalroTo.BriteLio.Powershell.Models;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.SNMP
{
    /// <summary>
    /// <para type="synopsis">
    /// Sets the SNMP V1 settings.
    /// </para>
    /// <para type="description">
    /// Sets the SNMP V1 settings.</para>
    /// <para type="inputType">Boolean IsActive, String Community, SNMP-V1-Config</para>
    /// <para type="returnType">None</para>
    /// <example>
    /// <code>PS> Set-MibeZaSnmpAgentV1 -isactive $true -community 'public'</code>
    /// </example>
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "MibeZaSnmpAgentV1")]
    public class SetSnmpAgentV1 : CmdletBase<global::BriteLio.Transport.Models.SNMP.SnmpAgentConfig, Void>
    {
        /// <summary>
        /// Create a new object from the given Parameters
        /// </summary>
        public SetSnmpAgentV1() : base(controllerName: "SnmpAgent", method: "SetV1AgentConfig") { }

        #region Input Paramater

        // ---------------------------------------------------------
        // Your cmdlet parameters here.
        // Cmdlet-Parameter can be added using the [PARAMETER()]-attribute. 
        // If no ParameterSetName is set, the parameter will be available in all the sets. 
        // ---------------------------------------------------------
        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "fromParam1", Position = 0)]
        public bool IsActive { get; set; } = false;

        /// <summary>
        /// Optional. A null or whitespace community makes GetV1Config return null, so the posted
        /// config carries V1Enabled but no V1Config.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipeline = false, ParameterSetName = "fromParam1", Position = 2)]
        public string Community { get; set; }

        /// <summary>
        /// Used only in the "piped" set. When bound, its IsActive and Communitystring replace the
        /// individual parameters entirely.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipeline = true, ParameterSetName = "piped", Position = 0)]
        public global::BriteLio.Powershell.Models.SnmpV1ConfigViewModel Config { get; set; }
        #endregion

        /// <summary>
        /// Picks the source by whether Config is set. Example: -IsActive $true -Community 'public'
        /// gives V1Enabled = true and V1Config { WriteRight = false, Community = "public" }. The
        /// same call without -Community gives V1Config = null.
        /// </summary>
        protected override global::BriteLio.Transport.Models.SNMP.SnmpAgentConfig CreateModelFromParams()
        {
            if (Config == null)
            {
                return new global::BriteLio.Transport.Models.SNMP.SnmpAgentConfig
                {
                    V1Enabled = IsActive,
                    V1Config = GetV1Config(Community)
                };
            }
            return new global::BriteLio.Transport.Models.SNMP.SnmpAgentConfig
            {
                V1Enabled = Config.IsActive,
                V1Config = GetV1Config(Config.Communitystring)
            };
        }
        protected override async Task<Void> Execute(global::BriteLio.Transport.Models.SNMP.SnmpAgentConfig param, CancellationToken ct)
        {
            // The ResultDictionary reply is read and then dropped. Awaiting it still lets Flurl's
            // default exceptions for non-success status codes or bad JSON reach the caller.
            await FlurlClient.Request().PostJsonAsync(param, cancellationToken: ct).ReceiveJson<global::BriteLio.Transport.Models.ResultDictionary>();
            // The result type is Void, so there is nothing to return.
            return null;
        }

        /// <summary>
        /// Maps a blank community (null, empty or whitespace) to null and any other value to a
        /// read-only V1 config. No parameter of this cmdlet can set WriteRight to true.
        /// </summary>
        private global::BriteLio.Transport.Models.SNMP.V1.SnmpV1Config GetV1Config(string community)
        {
            return string.IsNullOrWhiteSpace(community) ?
                null :
                new global::BriteLio.Transport.Models.SNMP.V1.SnmpV1Config
                {
                    WriteRight = false,
                    Community = community
                };
        }
    }
    /// <summary>
    /// <para type="synopsis">
    /// Sets the SNMP V3 settings.
    /// </para>
    /// <para type="description">
    /// Sets the SNMP V3 settings.</para>
    /// <para type="inputType">Boolean IsActive, String Username, AuthenticationType AuthenticationType, String AuthenticationPassphrase, Privacy PrivacyType, String PrivacyPassphrase, SNMP-V3-Config</para>
    /// <para type="returnType">None</para>
    /// <example>
    /// <code>PS> Set-MibeZaSnmpAgentV3  -isactive $true -authenticationpassphrase 'test' -authenticationtype 'MD5' -username 'username2024' -privacypassphrase 'test' -privacytype 'NONE'</code>
    /// </example>
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "MibeZaSnmpAgentV3")]
    public class SetSnmpAgentV3 : CmdletBase<global::BriteLio.Transport.Models.SNMP.SnmpAgentConfig, Void>
    {
        /// <summary>
        /// Create a new object from the given Parameters
        /// </summary>
        public SetSnmpAgentV3() : base(controllerName: "SnmpAgent", method: "SetV3AgentConfig") { }

        /// <summary>
        /// IsActive belongs to two sets. In "active" it is the only mandatory parameter, so
        /// Username stays null and GetV3FromParam sends V3Config = null, which only toggles
        /// V3Enabled. In "fromParam1" it is optional and defaults to false.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "active", Position = 0)]
        [Parameter(Mandatory = false, ValueFromPipeline = false, ParameterSetName = "fromParam1", Position = 1)]
        public bool IsActive { get; set; }

        /// <summary>
        /// Mandatory in "fromParam1". A blank value still makes GetV3FromParam return null, so the
        /// credentials below are then not sent.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "fromParam1", Position = 1)]
        public string Username { get; set; }
        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "fromParam1", Position = 2)]
        public global::BriteLio.Transport.Models.SNMP.V3.AuthenticationType AuthenticationType { get; set; }
        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "fromParam1", Position = 3)]
        public string AuthenticationPassphrase { get; set; }
        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "fromParam1", Position = 4)]
        public global::BriteLio.Transport.Models.SNMP.V3.Privacy PrivacyType { get; set; }
        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "fromParam1", Position = 5)]
        public string PrivacyPassphrase { get; set; }

        [Parameter(Mandatory = false, ValueFromPipeline = true, ParameterSetName = "piped", Position = 0)]
        public global::BriteLio.Powershell.Models.SnmpV3ConfigViewModel Config { get; set; }

        /// <summary>
        /// A piped Config takes priority over the individual parameters, and the two sources are
        /// never merged.
        /// </summary>
        protected override global::BriteLio.Transport.Models.SNMP.SnmpAgentConfig CreateModelFromParams()
        {
            if (Config != null)
            {
                return GetConfigFromPiped();
            }
            return GetConfigFromParams();
        }
        protected override async Task<Void> Execute(global::BriteLio.Transport.Models.SNMP.SnmpAgentConfig param, CancellationToken ct)
        {
            await FlurlClient.Request().PostJsonAsync(param, cancellationToken: ct).ReceiveJson<global::BriteLio.Transport.Models.ResultDictionary>();
            return null;
        }

        /// <summary>
        /// Pairs the IsActive switch with the V3 credentials built from the individual parameters.
        /// </summary>
        private global::BriteLio.Transport.Models.SNMP.SnmpAgentConfig GetConfigFromParams()
        {
            return new global::BriteLio.Transport.Models.SNMP.SnmpAgentConfig
            {
                V3Enabled = IsActive,
                V3Config = GetV3FromParam()
            };
        }
        /// <summary>
        /// Same shape as GetConfigFromParams, but every value comes from the piped view model.
        /// </summary>
        private global::BriteLio.Transport.Models.SNMP.SnmpAgentConfig GetConfigFromPiped()
        {
            return new global::BriteLio.Transport.Models.SNMP.SnmpAgentConfig
            {
                V3Enabled = Config.IsActive,
                V3Config = GetV3FromConfig()
            };
        }
        /// <summary>
        /// Returns null when Username is blank. Otherwise it copies the credentials, mapping
        /// PrivacyPassphrase onto the transport's EncryptionPassphrase, and always sets WriteRight
        /// to false.
        /// </summary>
        private global::BriteLio.Transport.Models.SNMP.V3.SnmpV3Config GetV3FromParam()
        {
            if (string.IsNullOrWhiteSpace(Username))
            {
                return null;
            }
            return new global::BriteLio.Transport.Models.SNMP.V3.SnmpV3Config
            {
                Username = Username,
                AuthenticationType = AuthenticationType,
                AuthenticationPassphrase = AuthenticationPassphrase,
                PrivacyType = PrivacyType,
                EncryptionPassphrase = PrivacyPassphrase,
                WriteRight = false
            };
        }
        /// <summary>
        /// Only reached when Config is non-null. It applies the same blank-username rule and field
        /// mapping as GetV3FromParam, reading from the view model.
        /// </summary>
        private global::BriteLio.Transport.Models.SNMP.V3.SnmpV3Config GetV3FromConfig()
        {
            if (string.IsNullOrWhiteSpace(Config.Username))
            {
                return null;
            }
            return new global::BriteLio.Transport.Models.SNMP.V3.SnmpV3Config
            {
                Username = Config.Username,
                AuthenticationType = Config.AuthenticationType,
                AuthenticationPassphrase = Config.AuthenticationPassphrase,
                PrivacyType = Config.PrivacyType,
                EncryptionPassphrase = Config.PrivacyPassphrase,
                WriteRight = false
            };
        }
    }

    /// <summary>
    /// <para type="synopsis">
    /// Gets the status of the given printer using SNMP.
    /// </para>
    /// <para type="description">
    /// Gets the status of the printer using SNMP.</para>
    /// <para type="inputType">UInt16 ID, String Name, PrinterViewModel Printer</para>
    /// <para type="returnType">DalroTo.BriteLio.Powershell.Models.PrinterSnmpStatusViewModel</para>
    /// <para type="returnValue">Informations about the Printer over SNMP</para>
    /// <example>
    /// <code>PS> Get-MibeZaPrinterSnmpStatus 1</code>
    /// </example>
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "MibeZaPrinterSnmpStatus", DefaultParameterSetName = "manual")]
    public class GetPrinterSnmptStatus : CmdletBase<global::BriteLio.Transport.Models.Printing.PrinterConfig, global::BriteLio.Transport.Models.Printing.PrinterMonitoringResponse>
    {
        /// <summary>
        /// Create a new object from the given Parameters
        /// </summary>
        public GetPrinterSnmptStatus() : base(controllerName: "PrinterMonitoring", method: "SNMPGET") { }

        #region Input Paramater

        // ---------------------------------------------------------
        // Your cmdlet parameters here.
        // Cmdlet-Parameter can be added using the [PARAMETER()]-attribute. 
        // If no ParameterSetName is set, the parameter will be available in all the sets. 
        // ---------------------------------------------------------

        [Parameter(Mandatory = false, ValueFromPipeline = false, ParameterSetName = "manual", Position = 0)]
        public ushort ID
        {
            get;set;
        }

        [Parameter(Mandatory = false, ValueFromPipeline = false, ParameterSetName = "manual", Position = 1)]
        public string Name
        {
            get; set;
        }

        [Parameter(Mandatory = false, ValueFromPipeline = true, ParameterSetName = "piped", Position = 0)]
        public PrinterViewModel Printer
        {
            get;set;
        }
        #endregion
        /// <summary>
        /// Status codes that count as a warning. They are compared by exact, case-sensitive match
        /// against the strings in the response's Warning list.
        /// </summary>
        private readonly IEnumerable<string> Warning = new List<string>
        {
            "LOWPAPER",
            "OUTPUTNEARFULL",
            "LOWTONER",
            "OUTPUTFULL",
            "SERVICEREQUESTED",
            "DOOROPEN",
            "INPUTTRAYMISSING",
            "INPUTTRAYEMPTY",
            "OUTPUTTRAYMISSING"
        };

        /// <summary>
        /// Status codes that count as an error. DOOROPEN is also in the warning list, but HasError
        /// is checked first, so a response containing DOOROPEN reports Error.
        /// </summary>
        private readonly IEnumerable<string> Error = new List<string>
        {
            "NOPAPER",
            "NOTONER",
            "DOOROPEN",
            "JAMMED",
            "OFFLINE",
            "MARKERSUPPLYMISSING",
            "OVERDUEPREVENTMAINT"
        };

        /// <summary>
        /// Loads the whole printer configuration from the "Printer" controller's GetConfig method.
        /// Here nameof(Printer) is simply the literal "Printer". Execute searches this
        /// configuration for the target printer.
        /// </summary>
        public override async Task<global::BriteLio.Transport.Models.Printing.PrinterConfig> GetOrigin(CancellationToken ct)
        {
            return await CreateFlurlClient(nameof(Printer), "GetConfig").Request().GetJsonAsync<global::BriteLio.Transport.Models.Printing.PrinterConfig>(cancellationToken: ct);
        }

        protected override async Task<global::BriteLio.Transport.Models.Printing.PrinterMonitoringResponse> Execute(global::BriteLio.Transport.Models.Printing.PrinterConfig param, CancellationToken ct)
        {
            // Origin comes from the base class and is the configuration searched below.
            var config = Origin;
            // Lookup priority is the piped Printer by Id, then a nonzero ID, then a non-blank
            // Name, otherwise null. ID is a ushort, so 0 means "not given". SingleOrDefault throws
            // InvalidOperationException when several printers share the same index or name.
            var printer = Printer != null ? config.Printers.SingleOrDefault(p => p.PrnUIdx == Printer.Id) :
             ID != 0 ? GetPrinterById(config, ID) :
             !string.IsNullOrWhiteSpace(Name) ? GetPrinterByName(config, Name) :
             null;

            // Throws when no printer matched, including when none of the three inputs was
            // supplied. The piped lookup relies on this check because it has none of its own.
            CmdletUtility.ThrowIfNotFound(printer, $"For {nameof(Printer)}: {Printer}");

            // Posts the matched Printer object itself to the PrinterMonitoring SNMPGET method.
            return await FlurlClient.Request().PostJsonAsync(printer, cancellationToken: ct).ReceiveJson<global::BriteLio.Transport.Models.Printing.PrinterMonitoringResponse>();

        }

        protected override void ProcessResult(global::BriteLio.Transport.Models.Printing.PrinterMonitoringResponse result)
        {
            // A null reply writes a plain string to the pipeline instead of a view model.
            if (result == null)
            {
                WriteObject("No Snmp Information");
                return;
            }
            // Flattens the code list into one string. For example, ["LOWTONER","DOOROPEN"] becomes
            // "LOWTONER, DOOROPEN", and a null list becomes "".
            var model = new PrinterSnmpStatusViewModel()
            {
                Model = result.Model,
                Name = result.Name,
                Location = result.Location,
                Status = result.Status,
                Warning = string.Join(", ", result.Warning ?? new List<string>())
            };
            // Error takes precedence over Warning. For example, ["LOWTONER","JAMMED"] prints
            // Error. The colored word goes to the host UI, so only the view model enters the
            // pipeline.
            if (HasError(result))
            {
                Host.UI.WriteLine(ConsoleColor.Red, Host.UI.RawUI.BackgroundColor, "Error");
            }
            else if (HasWarning(result))
            {
                Host.UI.WriteLine(ConsoleColor.Yellow, Host.UI.RawUI.BackgroundColor, "Warning");
            }
            else
            {
                Host.UI.WriteLine(ConsoleColor.Green, Host.UI.RawUI.BackgroundColor, "OK");
            }

            WriteObject(model);

        }
        /// <summary>
        /// True when any returned code is in Error. A null model or a null code list yields false
        /// through the null-conditional chain.
        /// </summary>
        private bool HasError(global::BriteLio.Transport.Models.Printing.PrinterMonitoringResponse model)
        {
            return model?.Warning?.Intersect(Error)?.Any() ?? false;
        }
        /// <summary>
        /// Same test against the Warning set, and it runs only when HasError is false.
        /// </summary>
        private bool HasWarning(global::BriteLio.Transport.Models.Printing.PrinterMonitoringResponse model)
        {
            return model?.Warning?.Intersect(Warning)?.Any() ?? false;
        }
        /// <summary>
        /// The ushort ID widens to int here. Throws when no printer has that PrnUIdx, before
        /// Execute's own check runs.
        /// </summary>
        private global::BriteLio.Transport.Models.Printing.Printer GetPrinterById (global::BriteLio.Transport.Models.Printing.PrinterConfig config, int id)
        {
            var printer = config.Printers.SingleOrDefault(p => p.PrnUIdx == id);
            CmdletUtility.ThrowIfNotFound(printer, $"For {nameof(id)}: {id}");
            return printer;
        }
        /// <summary>
        /// Matches PrnName exactly and case-sensitively. Throws when no printer has that name.
        /// </summary>
        private global::BriteLio.Transport.Models.Printing.Printer GetPrinterByName(global::BriteLio.Transport.Models.Printing.PrinterConfig config, string name)
        {
            var printer = config.Printers.SingleOrDefault(p => p.PrnName == name);
            CmdletUtility.ThrowIfNotFound(printer, $"For Name: {name}");
            return printer;
        }
    }

    /// <summary>
    /// <para type="synopsis">
    /// Gets the SNMP settings of the given printer.
    /// </para>
    /// <para type="description">
    /// Gets the SNMP settings of the given printer.</para>
    /// <para type="inputType">Int32 Id, String Name, PrinterViewModel Printer</para>
    /// <para type="returnType">DalroTo.BriteLio.Powershell.Models.PrinterSnmpViewModel</para>
    /// <para type="returnValue">Printer SNMP Settings</para>
    /// <example>
    /// <code>PS> Get-MibeZaPrinterSnmp 1</code>
    /// </example>
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "MibeZaPrinterSnmp")]
    public class GetPrinterSnmp : CmdletBase<Void, PrinterSnmpViewModel>
    {
        /// <summary>
        /// Create a new object from the given Parameters
        /// </summary>
        public GetPrinterSnmp() : base(controllerName: "Printer", method: "GetConfig") { }

        #region Input Paramater

        // ---------------------------------------------------------
        // Your cmdlet parameters here.
        // Cmdlet-Parameter can be added using the [PARAMETER()]-attribute. 
        // If no ParameterSetName is set, the parameter will be available in all the sets. 
        // ---------------------------------------------------------
        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "fromParam1", Position = 0)]
        public int Id { get; set; } = -1;

        /// <summary>
        /// Mandatory in its own set, so a name lookup never carries an Id. Id then keeps its -1
        /// default, which Execute treats as absent.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "fromParam2", Position = 0)]
        public string Name { get; set; }

        /// <summary>
        /// When piped, Printer.Id replaces any Id value and the printer is fetched by index.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipeline = true, ParameterSetName = "object1", Position = 0)]
        public PrinterViewModel Printer { get; set; }
        #endregion

        /// <summary>
        /// Resolves an index from Id (when not -1) or from the piped Printer, which wins. Example:
        /// -Id 3 queries GetIndexedPrinter with prnUIdx=3. -Name 'A' leaves id null and searches
        /// the full configuration by name instead.
        /// </summary>
        protected override async Task<PrinterSnmpViewModel> Execute(Void param, CancellationToken ct)
        {
            int? id = null;
            if (Id != -1)
            {
                id = Id;
            }
            if (Printer != null)
            {
                id = Printer.Id;
            }
            global::BriteLio.Transport.Models.Printing.Printer printer = null;
            if (id != null)
            {
                // NullValueHandling.Remove would drop a null query value, but id is non-null on
                // this branch.
                printer = await CreateFlurlClient(ControllerName, "GetIndexedPrinter").Request().SetQueryParam("prnUIdx", id, NullValueHandling.Remove).GetJsonAsync<global::BriteLio.Transport.Models.Printing.Printer>(cancellationToken: ct);
                CmdletUtility.ThrowIfNotFound(printer, $"For {nameof(Id)}: {id}");
            }
            else
            {
                // Fetches the full configuration through the GetConfig client set in the
                // constructor. FirstOrDefault takes the first of any duplicate names, and a null
                // configuration or printer list ends in the not-found error below.
                var config = await FlurlClient.Request().GetJsonAsync<global::BriteLio.Transport.Models.Printing.PrinterConfig>(cancellationToken: ct);
                printer = config?.Printers?.FirstOrDefault(p => p.PrnName == Name);
                CmdletUtility.ThrowIfNotFound(printer, $"For Name: {Name}");
            }

            // A printer without its own SNMP config reports UseGlobalSettings = true and leaves
            // every other field at its default.
            var snmpConfig = printer?.SnmpConfig;
            if (snmpConfig == null)
            {
                return new PrinterSnmpViewModel
                {
                    UseGlobalSettings = true
                };
            }

            // Missing V1 or V3 sub-configs are replaced by empty strings and by MD5 and NONE, so
            // the view model never carries null credentials.
            return new PrinterSnmpViewModel
            {
                UseGlobalSettings = false,
                SelectedSnmpVersion = snmpConfig.SelectedVersion,
                //V1
                Communitystring = snmpConfig.V1Config?.Community ?? "",
                //V3
                Username = snmpConfig.V3Config?.Username ?? "",
                AuthenticationType = snmpConfig.V3Config?.AuthenticationType ?? global::BriteLio.Transport.Models.SNMP.V3.AuthenticationType.MD5,
                AuthenticationPassphrase = snmpConfig.V3Config?.AuthenticationPassphrase ?? "",
                PrivacyType = snmpConfig.V3Config?.PrivacyType ?? global::BriteLio.Transport.Models.SNMP.V3.Privacy.NONE,
                PrivacyPassphrase = snmpConfig.V3Config?.EncryptionPassphrase ?? ""
            };
        }

        protected override void ProcessResult(PrinterSnmpViewModel result)
        {
            // Writes the view model to the pipeline unchanged.
            WriteObject(result);
        }
    }
}
