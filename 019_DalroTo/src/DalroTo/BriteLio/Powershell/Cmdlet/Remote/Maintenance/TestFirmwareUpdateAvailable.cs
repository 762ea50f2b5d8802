using Flurl.Http;
using BriteLio.Transport.Models.Maintenance;
using System.Management.Automation;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Maintenance
{
    /// <summary>
    /// <para type="synopsis">
    /// Performs a test to see if a firmware update is available.
    /// </para>
    /// <para type="description">
    /// Tests if there is a firmware update available for the DalroTo Cloud Connector. 
    /// </para>
    /// <example>
    /// <code>PS C:\> Test-MibeZaFirmwareUpdateAvailable</code>
    /// <para>Tests to see if there is a firmware updated available.</para>
    /// </example>
    /// <example>
    /// <code>PS C:\> $Version = Test-MibeZaFirmwareUpdateAvailable; Update-MibeZaFirmware -Path File.tar.gz</code>
    /// <para>Tests to see if there is a firmware update available and installed the update from a local file.</para>
    /// </example>
    /// </summary>
    [Cmdlet(
        VerbsDiagnostic.Test,
        "MibeZaFirmwareUpdateAvailable"),
        OutputType(typeof (bool))]
    public class TestFirmwareUpdateAvailable : CmdletBase<Void, FirmwareVersionEntry>
    {
        /// <summary>
        /// Uses the same endpoint that UpdateFirmwareLatest queries, so both cmdlets agree on what
        /// counts as an available update.
        /// </summary>
        public TestFirmwareUpdateAvailable() : base("System", "GetAvailableFirmwareUpdateFresh")
        {
        }

        protected override async Task<FirmwareVersionEntry> Execute(Void param, CancellationToken ct)
        {
            WriteVerbose("Checking for available firmware updates...");

            // A null result means no update is on offer; ProcessResult relies on that to choose
            // the output.
            return await FlurlClient.Request().GetJsonAsync<FirmwareVersionEntry>(HttpCompletionOption.ResponseContentRead, ct);
        }

        /// <summary>
        /// Always writes exactly one bool, so scripts can test the result directly; the version
        /// text goes only to the warning stream.
        /// </summary>
        protected override void ProcessResult(FirmwareVersionEntry updates)
        {
            if (updates == null)
            {
                WriteWarning("No firmware updates available.");
                WriteObject(false);
                return;
            }
            
            // Written as a warning rather than output so the pipeline carries only the bool.
            WriteWarning($"Found an available firmware update: {updates.ToVersion}");
            WriteObject(true);
        }
    }
}
