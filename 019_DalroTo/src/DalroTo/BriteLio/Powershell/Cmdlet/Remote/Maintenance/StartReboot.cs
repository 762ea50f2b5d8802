using Flurl.Http;
using BriteLio.Transport.Models.Tasks;
using System.Management.Automation;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Maintenance
{
    /// <summary>
    /// <para type="synopsis">
    /// Reboots the DalroTo Cloud Connector.     
    /// </para>
    /// <para type="description">
    /// Reboots the DalroTo Cloud Connector    
    /// </para>
    /// <example>
    /// <code>PS C:\> Start-MibeZaReboot</code>
    /// <para>Reboots the DalroTo Cloud Connector.</para>
    /// </example>
    /// </summary>
    [Cmdlet(
        VerbsLifecycle.Start,
        "MibeZaReboot")]
    public class StartReboot : CmdletBase<TaskReference, Void>
    {
        /// <summary>
        /// The base client targets the System/Reboot endpoint, built by CmdletBase from these two
        /// strings.
        /// </summary>
        public StartReboot() : base("System", "Reboot")
        {
        }

        protected override async Task<Void> Execute(TaskReference param, CancellationToken ct)
        {
            // A POST with a null body; the reboot is triggered by the call itself, and the
            // response body is read but ignored.
            await FlurlClient.Request().PostJsonAsync
            (
                null,
                HttpCompletionOption.ResponseContentRead,
                ct
            ).ConfigureAwait(false);

            return null;
        }
    }
}
