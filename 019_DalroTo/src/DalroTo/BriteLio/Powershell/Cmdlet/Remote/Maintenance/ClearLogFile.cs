/*
 * Defines PowerShell cmdlets for remote maintenance: clearing and downloading logs, exporting and
 * importing backups, and reading or setting the hidden flag, password, log config, time, NTP
 * server and version info. Each class passes two strings to CmdletBase that pick the endpoint,
 * such as Logs/GetLogConfig, and overrides Execute to make one HTTP call through FlurlClient.
 * Setters build their request body in CreateModelFromParams. SetLogVerbosity and
 * SetRemoteSyslogAddress also override GetOrigin, so the fields they don't change are copied from
 * the current config. Several getters return objects that can be piped into the matching setter.
 */
using BriteLio.Transport.Models;
using BriteLio.Common.Extensions;

using System;
using System.Management.Automation;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Maintenance
{
    /// <summary>
    /// Clear-MibeZaLogFile takes no parameters, posts to Logs/Delete and writes nothing to the
    /// pipeline.
    /// </summary>
    [Cmdlet(VerbsCommon.Clear, "MibeZaLogFile")]

    public class ClearLogFile : CmdletBase<Void, Void>
    {
        public ClearLogFile() : base("Logs", "Delete")
        {
        }

        protected override async Task<Void> Execute(Void param, CancellationToken ct)
        {
            // The Void parameter is serialized as the JSON body. ResponseContentRead makes the
            // await finish only after the whole response has been read, but the response is not
            // used.
            await FlurlClient.Request().PostJsonAsync(param, HttpCompletionOption.ResponseContentRead, ct);
            return null;
        }
    }

    /// <summary>
    /// Export-MibeZaBackup writes the body of the System/Export response to the file named by
    /// -Path.
    /// </summary>
    [Cmdlet(VerbsData.Export, "MibeZaBackup")]

    public class ExportBackup : CmdletBase<Void, Void>
    {
        public ExportBackup()
                : base("System", "Export")
        {
        }
        [Parameter(Mandatory = true)]
        public string Path { get; set; }


        protected override async Task<Void> Execute(Void param, CancellationToken ct)
        {
            var client = FlurlClient.Request();
            // ResponseHeadersRead returns once the headers arrive, so a large backup is streamed
            // to disk and not buffered in memory first.
            var stream = await client.GetStreamAsync(HttpCompletionOption.ResponseHeadersRead, ct);
            // FileMode.Create overwrites an existing file, and FileShare.None stops other handles
            // from opening it until the copy ends. A relative Path is resolved against the process
            // working directory, which does not follow PowerShell's Set-Location.
            using (var outFile = System.IO.File.Open(Path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
            {
                // ct is not passed to the copy, so only the request itself observes cancellation.
                await stream.CopyToAsync(outFile);
            }

            return null;
        }
    }

    /// <summary>
    /// Same flow as Export-MibeZaBackup, but against Logs/Download.
    /// </summary>
    [Cmdlet(VerbsData.Export, "MibeZaLogFile")]

    public class ExportLogFile : CmdletBase<Void, Void>
    {
        public ExportLogFile()
            : base("Logs", "Download")
        {
        }
        [Parameter(Mandatory = true)]
        public string Path { get; set; }


        protected override async Task<Void> Execute(Void param, CancellationToken ct)
        {
            var client = FlurlClient.Request();
            var stream = await client.GetStreamAsync(HttpCompletionOption.ResponseHeadersRead, ct);
            using (var outFile = System.IO.File.Open(Path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
            {
                await stream.CopyToAsync(outFile);
            }

            return null;
        }
    }

    /// <summary>
    /// Get-MibeZaIsHidden reads Security/GetConfig and returns only its IsHidden flag.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "MibeZaIsHidden")]
    public class GetIsHidden : CmdletBase<Void, Powershell.Models.SecurityConfigModel>
    {
        public GetIsHidden()
            : base("Security", "GetConfig")
        {
        }

        /// <summary>
        /// Without global::, Powershell.Models resolves through the enclosing namespaces to
        /// DalroTo.BriteLio.Powershell.Models. That is not the global BriteLio.Powershell.Models
        /// that GetTime and GetVersion use.
        /// </summary>
        protected override async Task<Powershell.Models.SecurityConfigModel> Execute(Void param, CancellationToken ct)
        {
            // global:: is needed because inside namespace DalroTo.BriteLio a bare BriteLio would
            // first resolve to DalroTo.BriteLio.
            var security = await FlurlClient.Request().GetJsonAsync<global::BriteLio.Transport.Models.Authentication.SecurityConfig>(HttpCompletionOption.ResponseContentRead, ct);
            return new Powershell.Models.SecurityConfigModel
            {
                IsHidden = security.IsHidden,
            };
        }
    }

    /// <summary>
    /// Returns the full log configuration, not just the verbosity. Its output can be piped into
    /// Set-MibeZaLogVerbosity as InputObject.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "MibeZaLogVerbosity")]
    public class GetLogVerbosity : CmdletBase<Void, global::BriteLio.Transport.Models.Maintenance.LogConfig>
    {
        public GetLogVerbosity() : base("Logs", "GetLogConfig") { }

        protected override async Task<global::BriteLio.Transport.Models.Maintenance.LogConfig> Execute(Void param, CancellationToken ct)
        {
            return await FlurlClient.Request().GetJsonAsync<global::BriteLio.Transport.Models.Maintenance.LogConfig>(HttpCompletionOption.ResponseContentRead, ct);
        }
    }

    /// <summary>
    /// Reads the same Logs/GetLogConfig endpoint as GetLogVerbosity. Its output can be piped into
    /// Set-MibeZaRemoteSyslogAddress.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "MibeZaRemoteSyslogAddress")]
    public class GetRemoteSyslogAddress : CmdletBase<Void, global::BriteLio.Transport.Models.Maintenance.LogConfig>
    {
        public GetRemoteSyslogAddress() : base("Logs", "GetLogConfig") { }

        protected override async Task<global::BriteLio.Transport.Models.Maintenance.LogConfig> Execute(Void param, CancellationToken ct)
        {
            return await FlurlClient.Request().GetJsonAsync<global::BriteLio.Transport.Models.Maintenance.LogConfig>(HttpCompletionOption.ResponseContentRead, ct);
        }
    }

    [Cmdlet(VerbsCommon.Get, "MibeZaTime")]
    public class GetTime : CmdletBase<Void, global::BriteLio.Powershell.Models.TimeConfigModel>
    {
        public GetTime() : base("Time", "GetConfig") { }

        protected override async Task<global::BriteLio.Powershell.Models.TimeConfigModel> Execute(Void param, CancellationToken ct)
        {
            // GetTimeServer reads the same Time/GetConfig response; this cmdlet uses only its Sys
            // part.
            var timeConfig = await FlurlClient.Request().GetJsonAsync<global::BriteLio.Transport.Models.Time.TimeConfig>(HttpCompletionOption.ResponseContentRead, ct);
            return new global::BriteLio.Powershell.Models.TimeConfigModel
            {
                // Sys.Time is nullable. GetValueOrDefault turns null into DateTime.MinValue, which
                // Set-MibeZaTime treats as "no piped time" because it compares against default.
                Time = timeConfig.Sys.Time.GetValueOrDefault()
            };
        }
    }

    [Cmdlet(VerbsCommon.Get, "MibeZaTimeServer")]
    public class GetTimeServer : CmdletBase<Void, global::BriteLio.Powershell.Models.TimeServerConfigModel>
    {
        public GetTimeServer() : base("Time", "GetConfig") { }

        protected override async Task<global::BriteLio.Powershell.Models.TimeServerConfigModel> Execute(Void param, CancellationToken ct)
        {
            var timeConfig = await FlurlClient.Request().GetJsonAsync<global::BriteLio.Transport.Models.Time.TimeConfig>(HttpCompletionOption.ResponseContentRead, ct);
            return new global::BriteLio.Powershell.Models.TimeServerConfigModel
            {
                // Ntp.Server is passed through as is, including null.
                TimeServer = timeConfig.Ntp.Server
            };
        }
    }

    [Cmdlet(VerbsCommon.Get, "MibeZaVersions")]
    public class GetVersion : CmdletBase<Void, global::BriteLio.Powershell.Models.SystemVersions>
    {
        public GetVersion() : base("App", "GetSystemStatus") { }

        protected override async Task<global::BriteLio.Powershell.Models.SystemVersions> Execute(Void param, CancellationToken ct)
        {
            var status = await FlurlClient.Request().GetJsonAsync<global::BriteLio.Transport.Models.Maintenance.SystemStatus>(HttpCompletionOption.ResponseContentRead, ct);
            // Firmware, Frontend, PersonalPrinting and ThnuClnt are trimmed directly. EzeepClient
            // alone is read with ?., so a null there becomes null in the output.
            return new global::BriteLio.Powershell.Models.SystemVersions
            {
                Firmware = status.Firmware.Trim(),
                Frontend = status.Frontend.Trim(),
                PersonalPrinting = status.PersonalPrinting.Trim(),
                DalroToClient = status.ThnuClnt.Trim(),
                EzeepClient = status?.EzeepClient?.Trim(),
            };
        }
    }

    /// <summary>
    /// Import-MibeZaBackup uploads the file at -Path to System/Import and returns the TaskReference
    /// the server sends back.
    /// </summary>
    [Cmdlet(VerbsData.Import, "MibeZaBackup")]

    public class ImportBackup : CmdletBase<Void, global::BriteLio.Transport.Models.Tasks.TaskReference>
    {
        public ImportBackup()
            : base("System", "Import")
        {
        }
        [Parameter(Mandatory = true)]
        public string Path { get; set; }


        protected override async Task<global::BriteLio.Transport.Models.Tasks.TaskReference> Execute(Void param, CancellationToken ct)
        {
            // FileMode.Open requires the file to exist. Otherwise the FileStream constructor
            // throws before any request is sent.
            var inFile = new System.IO.FileStream(this.Path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            // The stream is passed with the fixed name "backup.json", whatever Path is called. The
            // inner await yields the response, and GetJsonAsync then deserializes its body.
            return await (await this.AsyncPostMultipart("backup.json", inFile, ct))
                .GetJsonAsync<global::BriteLio.Transport.Models.Tasks.TaskReference>();
        }

    }

    /// <summary>
    /// Set-MibeZaIsHidden posts a ChangeSecurityData with only IsHidden set to
    /// Security/ChangeSecurity and returns the server's ResultDictionary.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "MibeZaIsHidden")]
    public class SetIsHidden : CmdletBase<global::BriteLio.Transport.Models.Authentication.ChangeSecurityData, global::BriteLio.Transport.Models.ResultDictionary>
    {
        public SetIsHidden() : base("Security", "ChangeSecurity") { }

        /// <summary>
        /// Because the parameter is mandatory, PowerShell always binds it (prompting if needed), so
        /// the false initializer is never what gets sent. A piped bool binds here.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipeline = true)]
        public bool IsHidden { get; set; } = false;

        protected override global::BriteLio.Transport.Models.Authentication.ChangeSecurityData CreateModelFromParams()
        {
            return new global::BriteLio.Transport.Models.Authentication.ChangeSecurityData()
            {
                IsHidden = this.IsHidden,
            };
        }

        protected override async Task<ResultDictionary> Execute(global::BriteLio.Transport.Models.Authentication.ChangeSecurityData param, CancellationToken ct)
        {
            return await FlurlClient.Request().PostJsonAsync(param, HttpCompletionOption.ResponseContentRead, ct)
                  .ReceiveJson<global::BriteLio.Transport.Models.ResultDictionary>();
        }
    }

    [Cmdlet(VerbsCommon.Set, "MibeZaLogVerbosity")]
    public class SetLogVerbosity : CmdletBase<global::BriteLio.Transport.Models.Maintenance.LogConfig, global::BriteLio.Transport.Models.ResultDictionary>
    {
        public SetLogVerbosity() : base("Logs", "SetLogConfig") { }

        /// <summary>
        /// Parameter set p1 takes only a verbosity. The other log settings are taken from Origin.
        /// </summary>
        [Parameter(ParameterSetName = "p1", Position = 0, Mandatory = true, ValueFromPipeline = true)]
        public global::BriteLio.Transport.Models.Maintenance.LogVerbosity Verbosity { get; set; }

        /// <summary>
        /// Parameter set p2 takes a whole LogConfig, usually piped from Get-MibeZaLogVerbosity, and
        /// posts it unchanged. A piped LogConfig binds here and not to Verbosity because its type
        /// matches.
        /// </summary>
        [Parameter(ParameterSetName = "p2", Position = 0, Mandatory = true, ValueFromPipeline = true)]
        public global::BriteLio.Transport.Models.Maintenance.LogConfig InputObject { get; set; } = null;

        protected override global::BriteLio.Transport.Models.Maintenance.LogConfig CreateModelFromParams()
        {
            var conf = this.InputObject;
            // A null InputObject means set p1 is in use, so a new config is built around the given
            // verbosity.
            if (conf == null)
            {
                conf = new global::BriteLio.Transport.Models.Maintenance.LogConfig
                {
                    // RemoteSyslogAddress and RemoteLoggingToken are copied from Origin so that
                    // changing the verbosity does not clear them. Origin must therefore already
                    // hold the config read by GetOrigin.
                    Verbosity = this.Verbosity,
                    RemoteSyslogAddress = this.Origin.RemoteSyslogAddress,
                    RemoteLoggingToken = this.Origin.RemoteLoggingToken,
                };
            }
            return conf;
        }

        protected override async Task<global::BriteLio.Transport.Models.ResultDictionary> Execute(global::BriteLio.Transport.Models.Maintenance.LogConfig param, CancellationToken ct)
        {
            return await FlurlClient.Request().PostJsonAsync(param, HttpCompletionOption.ResponseContentRead, ct)
                      .ReceiveJson<global::BriteLio.Transport.Models.ResultDictionary>();
        }

        public override async Task<global::BriteLio.Transport.Models.Maintenance.LogConfig> GetOrigin(CancellationToken ct)
        {
            // Fetches the current LogConfig through the "GetLogConfig" action.
            // CreateModelFromParams uses it as the source of the fields it leaves unchanged.
            return await GetOriginAsync<global::BriteLio.Transport.Models.Maintenance.LogConfig>("GetLogConfig", ct);
        }
    }

    [Cmdlet(VerbsCommon.Set, "MibeZaPassword")]
    public class SetPassword : CmdletBase<global::BriteLio.Transport.Models.Authentication.ChangePasswordData, global::BriteLio.Transport.Models.ResultDictionary>
    {
        public SetPassword() : base("Security", "ChangePassword") { }

        /// <summary>
        /// The "plain" set takes the current, new and confirmation passwords as strings at
        /// positions 0 to 2. The "secure" set takes the same three as SecureString.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "plain", Position = 0)]
        public string CurrentPassword { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "plain", Position = 1)]
        public string NewPassword { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "plain", Position = 2)]
        public string ConfirmPassword { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "secure", Position = 0)]
        public System.Security.SecureString CurrentPasswordSecure { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "secure", Position = 1)]
        public System.Security.SecureString NewPasswordSecure { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "secure", Position = 2)]
        public System.Security.SecureString ConfirmPasswordSecure { get; set; }

        protected override global::BriteLio.Transport.Models.Authentication.ChangePasswordData CreateModelFromParams()
        {
            // ParameterSetName tells which group of three was bound. The properties of the other
            // group stay null.
            if (this.ParameterSetName == "secure")
            {
                return new global::BriteLio.Transport.Models.Authentication.ChangePasswordData()
                {
                    // ToUnsecureString, from BriteLio.Common.Extensions, turns each SecureString
                    // into plain text, because the request body holds strings.
                    PasswordOld = this.CurrentPasswordSecure.ToUnsecureString(),
                    PasswordNew = this.NewPasswordSecure.ToUnsecureString(),
                    PasswordCon = this.ConfirmPasswordSecure.ToUnsecureString()
                };
            }
            else
            {
                return new global::BriteLio.Transport.Models.Authentication.ChangePasswordData()
                {
                    // NewPassword and ConfirmPassword are not compared here; both are sent as
                    // given.
                    PasswordOld = this.CurrentPassword,
                    PasswordNew = this.NewPassword,
                    PasswordCon = this.ConfirmPassword
                };
            }
        }

        protected override async Task<global::BriteLio.Transport.Models.ResultDictionary> Execute(global::BriteLio.Transport.Models.Authentication.ChangePasswordData param, CancellationToken ct)
        {
            return await FlurlClient.Request().PostJsonAsync(param, HttpCompletionOption.ResponseContentRead, ct)
                  .ReceiveJson<global::BriteLio.Transport.Models.ResultDictionary>();
        }
    }

    /// <summary>
    /// Set-MibeZaRemoteSyslogAddress follows the same pattern as Set-MibeZaLogVerbosity but changes
    /// only the syslog address.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "MibeZaRemoteSyslogAddress")]
    public class SetRemoteSyslogAddress : CmdletBase<global::BriteLio.Transport.Models.Maintenance.LogConfig, global::BriteLio.Transport.Models.ResultDictionary>
    {
        public SetRemoteSyslogAddress() : base("Logs", "SetLogConfig") { }

        /// <summary>
        /// A mandatory string rejects null and empty input by default, so set p1 cannot blank the
        /// address. Only a piped LogConfig in set p2 can carry an empty address.
        /// </summary>
        [Parameter(ParameterSetName = "p1", Position = 0, Mandatory = true, ValueFromPipeline = true)]
        public string RemoteSyslogAddress { get; set; }

        [Parameter(ParameterSetName = "p2", Position = 0, Mandatory = true, ValueFromPipeline = true)]
        public global::BriteLio.Transport.Models.Maintenance.LogConfig InputObject { get; set; } = null;

        protected override global::BriteLio.Transport.Models.Maintenance.LogConfig CreateModelFromParams()
        {
            var conf = this.InputObject;
            if (conf == null)
            {
                conf = new global::BriteLio.Transport.Models.Maintenance.LogConfig
                {
                    // Verbosity and RemoteLoggingToken come from Origin, so only
                    // RemoteSyslogAddress takes the new value.
                    Verbosity = this.Origin.Verbosity,
                    RemoteSyslogAddress = this.RemoteSyslogAddress,
                    RemoteLoggingToken = this.Origin.RemoteLoggingToken,
                };
            }
            return conf;
        }

        protected override async Task<global::BriteLio.Transport.Models.ResultDictionary> Execute(global::BriteLio.Transport.Models.Maintenance.LogConfig param, CancellationToken ct)
        {
            return await FlurlClient.Request().PostJsonAsync(param, HttpCompletionOption.ResponseContentRead, ct)
                      .ReceiveJson<global::BriteLio.Transport.Models.ResultDictionary>();
        }

        public override async Task<global::BriteLio.Transport.Models.Maintenance.LogConfig> GetOrigin(CancellationToken ct)
        {
            // Same origin read as SetLogVerbosity, so both setters start from the current log
            // config.
            return await GetOriginAsync<global::BriteLio.Transport.Models.Maintenance.LogConfig>("GetLogConfig", ct);
        }
    }

    /// <summary>
    /// Accepts the time as text, as a piped TimeConfigModel (for example from Get-MibeZaTime), or as
    /// a piped DateTime. It sends the time as UTC.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "MibeZaTime")]
    public class SetTime : CmdletBase<global::BriteLio.Transport.Models.Time.TimeSysConfig, global::BriteLio.Transport.Models.ResultDictionary>
    {
        public SetTime() : base("Time", "SetTimeSys") { }

        /// <summary>
        /// Set "fromText" takes a string that is later parsed with DateTime.Parse in the current
        /// culture.
        /// </summary>
        [Parameter(ParameterSetName = "fromText", Position = 0, Mandatory = true, ValueFromPipeline = false)]
        public string TimeAsText { get; set; } = null;

        [Parameter(ParameterSetName = "fromPipe1", Position = 0, Mandatory = true, ValueFromPipeline = true)]
        public global::BriteLio.Powershell.Models.TimeConfigModel Config { get; set; } = null;

        /// <summary>
        /// Set "fromPipe2" binds a piped DateTime. An unbound value stays at default, which
        /// GetTimeFromParams uses as its "absent" signal.
        /// </summary>
        [Parameter(ParameterSetName = "fromPipe2", Position = 0, Mandatory = true, ValueFromPipeline = true)]
        public DateTime SystemTime { get; set; } = default;

        protected override global::BriteLio.Transport.Models.Time.TimeSysConfig CreateModelFromParams()
        {
            // ConvertTimeToUtc treats Local and Unspecified kinds as local time and leaves Utc
            // unchanged. For example, in a UTC+2 zone the text "2:00 PM" parses as Unspecified
            // 14:00 and is sent as 12:00 UTC.
            var utcTime = TimeZoneInfo.ConvertTimeToUtc(GetTimeFromParams());
            return new global::BriteLio.Transport.Models.Time.TimeSysConfig()
            {
                Time = utcTime,
            };
        }

        /// <summary>
        /// Chooses the source of the time by the values present, not by ParameterSetName.
        /// </summary>
        private DateTime GetTimeFromParams()
        {
            // default(DateTime) counts as not bound, so a piped DateTime that equals
            // DateTime.MinValue is treated as absent.
            var isPiped1 = this.SystemTime != default;
            // A piped TimeConfigModel whose Time is default, for example from Get-MibeZaTime when
            // the server sent no time, also counts as absent.
            var isPiped2 = this.Config != null && this.Config.Time != default;

            if (!isPiped1 && !isPiped2)
            {

                // This branch is also reached when a piped value was present but default.
                // TimeAsText is then null and DateTime.Parse throws ArgumentNullException. Text
                // that does not parse throws FormatException.
                var t = DateTime.Parse(this.TimeAsText);
                return t;
            }

            // SystemTime is checked first, so it takes precedence over Config when both are set.
            return isPiped1 ? this.SystemTime : this.Config.Time;

        }

        protected override async Task<global::BriteLio.Transport.Models.ResultDictionary> Execute(global::BriteLio.Transport.Models.Time.TimeSysConfig param, CancellationToken ct)
        {
            return await FlurlClient.Request().PostJsonAsync(param, HttpCompletionOption.ResponseContentRead, ct)
                  .ReceiveJson<global::BriteLio.Transport.Models.ResultDictionary>();
        }
    }

    /// <summary>
    /// Set-MibeZaTimeServer posts the server and poll bounds to Time/SetTimeNtp. It reads the
    /// ResultDictionary response but does not return it.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "MibeZaTimeServer", DefaultParameterSetName = "ByExponent")]
    public class SetTimeServer : CmdletBase<global::BriteLio.Transport.Models.Time.TimeNtpConfig, Void>
    {
        public SetTimeServer() : base("Time", "SetTimeNtp") { }

        /// <summary>
        /// Server has no ParameterSetName, so it belongs to both ByExponent and ByInterval. If it
        /// is not given, null is sent.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipeline = true, Position = 0)]
        public string Server { get; set; } = null;

        /// <summary>
        /// MinPoll and MaxPoll are exponents that PowerShell range-checks during binding: 3 to 17
        /// for MinPoll and 4 to 17 for MaxPoll. An NTP poll value n means 2^n seconds, so 6 means
        /// 64 s.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "ByExponent", Position = 1)]
        [ValidateRange(3, 17)]
        public int? MinPoll { get; set; } = null;

        [Parameter(Mandatory = false, ParameterSetName = "ByExponent", Position = 2)]
        [ValidateRange(4, 17)]
        public int? MaxPoll { get; set; } = null;

        /// <summary>
        /// The ByInterval set takes NtpSyncInterval values instead of exponents, and these carry no
        /// range attribute.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "ByInterval")]
        public NtpSyncInterval? MinInterval { get; set; } = null;

        [Parameter(Mandatory = false, ParameterSetName = "ByInterval")]
        public NtpSyncInterval? MaxInterval { get; set; } = null;

        protected override global::BriteLio.Transport.Models.Time.TimeNtpConfig CreateModelFromParams()
        {
            // Any bound that is not given stays null and is sent as null.
            int? minPoll = this.MinPoll;
            int? maxPoll = this.MaxPoll;

            // When an interval is given, the enum's underlying integer is sent in the poll field
            // as is, with no conversion.
            if (MinInterval.HasValue)
            {
                minPoll = (int)MinInterval;
            }

            if (MaxInterval.HasValue)
            {
                maxPoll = (int)MaxInterval;
            }

            return new global::BriteLio.Transport.Models.Time.TimeNtpConfig()
            {
                Server = this.Server,
                MinPoll = minPoll,
                MaxPoll = maxPoll,
            };
        }

        protected override async Task<Void> Execute(global::BriteLio.Transport.Models.Time.TimeNtpConfig param, CancellationToken ct)
        {
            // ReceiveJson still deserializes the response, so a body that is not JSON throws. The
            // parsed result is discarded and null is returned.
            await FlurlClient.Request().PostJsonAsync(param, HttpCompletionOption.ResponseContentRead, ct)
                  .ReceiveJson<global::BriteLio.Transport.Models.ResultDictionary>();

            return null;
        }
    }
}
