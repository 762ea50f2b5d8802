using Flurl.Http;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.Maintenance;
using BriteLio.Transport.Models.Tasks;
using System;
using System.Management.Automation;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Maintenance
{
    /// <summary>
    /// <para type="synopsis">
    /// Installs the latest firmware update for the DalroTo Cloud Connector.
    /// </para>
    /// <para type="description">
    /// Checks for the latest firmware update available for the DalroTo Cloud Connector 
    /// and installs it if the version is newer than the current installed version. 
    /// The firmware updates are downloaded from the Internet, so Internet access is required.
    /// </para>
    /// <example>
    /// <code>PS C:\> Update-MibeZaFirmwareLatest</code>
    /// <para>Installs the latest firmware update for the DalroTo Cloud Connector.</para>
    /// </example>
    /// <example>
    /// <code>PS C:\> Update-MibeZaFirmwareLatest -Force</code>
    /// <para>Unconditionally performs a firmware update, even if no newer version is available. 
    ///       The firmware update will not require confirmation.</para>
    /// </example>
    /// </summary>
    [Cmdlet(
        VerbsData.Update,
        "MibeZaFirmwareLatest",
        SupportsShouldProcess = true,
        ConfirmImpact = ConfirmImpact.High),
        OutputType(typeof(TaskReference))]
    public class UpdateFirmwareLatest : CmdletBase<Void, Void>
    {
        /// <summary>
        /// FlurlClient targets DownloadFirmwareImage, where the appliance fetches the image itself.
        /// The version check uses a separate client created in Execute.
        /// </summary>
        public UpdateFirmwareLatest() : base("System", "DownloadFirmwareImage")
        {
        }

        /// <summary>
        /// <para type="description">
        /// Specifies to install the latest firmware update for the DalroTo Cloud Connector, even if no newer version is available.
        ///
        /// If specified, this turns off confirmation features.
        /// </para>
        /// </summary>
        [Parameter(Mandatory = false)]
        public SwitchParameter Force { get; set; }

        protected override async Task<Void> Execute(Void param, CancellationToken ct)
        {            
            WriteVerbose("Checking for available firmware updates...");

            // A second client is created here because FlurlClient is bound to the download
            // endpoint, not the update check.
            var latest = await CreateFlurlClient("System", "GetAvailableFirmwareUpdateFresh")
                .Request()
                .GetJsonAsync<FirmwareVersionEntry>(
                    HttpCompletionOption.ResponseContentRead,
                    ct);

            // Null means no newer firmware. Force does not bypass this, so nothing is installed
            // when the check returns null.
            if (latest == null)
            {
                WriteWarning("No firmware updates available.");
                return null;
            }

            WriteVerbose($"Latest firmware version available: {latest.ToVersion}");

            // Without a URL the appliance has nothing to fetch, so this is reported as an error
            // before any confirmation prompt.
            if (string.IsNullOrWhiteSpace(latest.DownloadUrl))
            {
                WriteError(
                    new ErrorRecord(
                        new Exception("Latest firmware update does not have a download URL."),
                        "NoDownloadUrl",
                        ErrorCategory.InvalidData,
                        latest));
                return null;
            }

            var caption = $"Install firmware update version '{latest.ToVersion}'?";
            const string verboseDescription = "Firmware Update";

            // Force skips ShouldProcess entirely; otherwise the High ConfirmImpact makes
            // PowerShell prompt by default.
            if (!Force && !ShouldProcess(caption, verboseDescription))
            {
                WriteVerbose("Firmware installation cancelled by user.");
                return null;
            }

            WriteVerbose("Downloading and installing firmware...");

            // Only the download URL is sent; the appliance downloads and installs the image
            // itself.
            var e = new SystemConfig { DownloadUrl = latest.DownloadUrl };

            try
            {
                var response = await FlurlClient
                    .Request()
                    .PostJsonAsync(
                        e,
                        HttpCompletionOption.ResponseContentRead,
                        ct)
                    .ReceiveJson<TaskReference>();

                // Written before the task is awaited, because the device may reboot and drop the
                // connection while the task runs.
                WriteWarning("Firmware installation initiated. The device will reboot after the update is complete.");

                // A null task reference skips HandleTask, so there is no progress tracking in that
                // case.
                if (response != null)
                    await HandleTask(response, ct);
            }
            catch (FlurlHttpException ex)
            {
                // The appliance's response body becomes the error message, so its own failure text
                // reaches the user.
                WriteError(
                    new ErrorRecord(
                        new Exception(await ex.GetResponseStringAsync()),
                        "FirmwareInstallationFailed",
                        ErrorCategory.InvalidResult,
                        latest));
            }

            return null;
        }
    }
}
