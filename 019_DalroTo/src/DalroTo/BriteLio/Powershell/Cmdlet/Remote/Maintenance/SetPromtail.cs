/*
 * Defines a PowerShell cmdlet that posts a LogConfig and returns the reply as a ResultDictionary.
 * CreateModelFromParams builds the body. A piped LogConfig is sent as it is. Otherwise a new one
 * copies Verbosity and RemoteSyslogAddress from Origin and takes its token either from the string
 * parameter or from a file's text. GetOrigin supplies the base class with the current config
 * through GetOriginAsync.
 */
using System;
using System.IO;
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.Maintenance;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Maintenance
{
    [Cmdlet(VerbsCommon.Set, "MibeZaPromtail")]
    public class SetPromtail : CmdletBase<LogConfig, ResultDictionary>
    {
        /// <summary>
        /// Each of these three mandatory parameters sits in its own set, so a call binds only one:
        /// a token, a whole object or a file path.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ValueFromPipeline = true, ParameterSetName = "p1")]
        public string RemoteLoggingToken { get; set; }

        [Parameter(Mandatory = true, Position = 0, ValueFromPipeline = true, ParameterSetName = "p2")]
        public LogConfig InputObject { get; set; }

        [Parameter(Mandatory = true, Position = 0, ValueFromPipeline = false, ParameterSetName = "p3")]
        public string PromtailFilePath { get; set; }

        public SetPromtail() : base("Logs", "SetLogConfig") { }

        protected override LogConfig CreateModelFromParams()
        {
            LogConfig c = InputObject;
            if (c == null)
            {
                c = new LogConfig();
                c.Verbosity = Origin.Verbosity;
                c.RemoteSyslogAddress = Origin.RemoteSyslogAddress;
                // With set p3 the token parameter is null, so the file's text is used instead. A
                // blank path leaves the token null.
                c.RemoteLoggingToken = RemoteLoggingToken ?? ReadFromFile();
            }
            return c;
        }

        protected override async Task<ResultDictionary> Execute(LogConfig param, CancellationToken ct)
        {
            // PostJsonAsync serializes param as the request body, and ReceiveJson reads the reply
            // as JSON.
            return await FlurlClient.Request().PostJsonAsync(param, cancellationToken: ct).ReceiveJson<ResultDictionary>();
        }
        public override async Task<LogConfig> GetOrigin(CancellationToken ct)
        {
            return await this.GetOriginAsync<LogConfig>("GetLogConfig", ct);
        }
        protected string ReadFromFile()
        {
            // A blank path gives null instead of failing. A missing file adds a warning and
            // stops the cmdlet.
            if (string.IsNullOrWhiteSpace(PromtailFilePath))
                return null;
            else if (!File.Exists(PromtailFilePath))
            {
                WriteWarning("File not found. Please provide a valid file path. " + PromtailFilePath);
                throw new FileNotFoundException("File not found. Please provide a valid file path.", PromtailFilePath);
            }
            // The entire file content becomes the token as read, including any trailing newline.
            using (StreamReader s = new StreamReader(File.Open(PromtailFilePath, FileMode.Open, FileAccess.Read)))
                return s.ReadToEnd();
        }
    }
}
