/*
 * Defines a PowerShell cmdlet that reads the log configuration: Execute takes no input, sends a
 * GET through the base class's client and returns the JSON reply as a LogConfig.
 */
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using BriteLio.Transport.Models.Maintenance;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Maintenance
{
    [Cmdlet(VerbsCommon.Get, "MibeZaPromtail")]
    public class GetPromtail : CmdletBase<Void, LogConfig>
    {
        public GetPromtail() : base("Logs", "GetLogConfig") { }

        protected override async Task<LogConfig> Execute(Void param, CancellationToken ct)
        {
            return await FlurlClient.Request().GetJsonAsync<LogConfig>(cancellationToken: ct);
        }
    }
}
