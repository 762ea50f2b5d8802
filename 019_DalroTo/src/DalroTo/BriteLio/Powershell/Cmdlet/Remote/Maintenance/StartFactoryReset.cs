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
    /// Factory resets the DalroTo Cloud Connector.     
    /// </para>
    /// <para type="description">
    /// Factory resets the DalroTo Cloud Connector by restoring its configuration settings to their original state.    
    /// </para>
    /// <example>
    /// <code>PS C:\> Start-MibeZaFactoryReset</code>
    /// <para>Starts a factory reset of the DalroTo Cloud Connector.</para>
    /// </example>
    /// </summary>
    [Cmdlet(
        VerbsLifecycle.Start,
        "MibeZaFactoryReset")]
    public class StartFactoryReset : CmdletBase<TaskReference, Void>
    {
        /// <summary>
        /// The two strings are passed to CmdletBase, which uses them to build the FlurlClient this
        /// cmdlet posts to.
        /// </summary>
        public StartFactoryReset() : base("System", "FactoryReset")
        {
        }

        protected override async Task<Void> Execute(
            TaskReference param,
            CancellationToken ct)
        {
            // The body is null, so the request carries no payload; the whole request is the POST
            // to that endpoint. Any HTTP error status surfaces as a Flurl exception.
            await FlurlClient
                .Request()
                .PostJsonAsync(
                    null,
                    HttpCompletionOption.ResponseContentRead,
                    ct)
                .ConfigureAwait(false);

            // Void output: nothing is written to the pipeline on success.
            return null;
        }
    }
}
