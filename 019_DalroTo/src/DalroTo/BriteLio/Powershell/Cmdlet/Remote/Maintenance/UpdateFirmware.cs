using Flurl.Http;
using Flurl.Http.Content;
using System;
using System.IO;
using System.Management.Automation;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Maintenance
{
    /// <summary>
    /// <para type="synopsis">
    /// Installs a firmware update for the DalroTo Cloud Connector.     
    /// </para>
    /// <para type="description">
    /// Installs a firmware update for the DalroTo Cloud Connector.     
    /// A firmware update can specified by a local or remote path. 
    /// The accepted firmware update file extension is only .tar.gz.
    /// </para>
    /// <example>
    /// <code>PS C:\> Update-MibeZaFirmware -Url $FirmwareUrl</code>
    /// <para>Install a firmware update from a remote accessible path.</para>
    /// </example>
    /// <example>
    /// <code>PS C:\> Update-MibeZaFirmware -Path File.tar.gz</code>
    /// <para>Installs a firmware update from a local file.</para>
    /// </example>
    /// </summary>
    [Cmdlet(
        VerbsData.Update,
        "MibeZaFirmware")]
    public class UpdateFirmware : CmdletBase<Void, Void>
    {
        /// <summary>
        /// Uploads go to System/UploadFirmwareImage as multipart content.
        /// </summary>
        public UpdateFirmware() : base("System", "UploadFirmwareImage")
        {
        }

        /// <summary>
        /// <para type="description">
        /// The path to the file to push onto DalroTo Cloud Connector.
        ///
        /// The accepted firmware update file extension is only .tar.gz.        
        /// </para>
        /// </summary>
        [Parameter(
            Mandatory = true,
            Position = 0,
            ValueFromPipeline = true,
            ParameterSetName = "filesystem")]
        public string Path { get; set; }

        /// <summary>
        /// <para type="description">
        /// The URL to the firmware file on a remote internet accessible location.
        ///
        /// The accepted firmware update file extension is only .tar.gz.
        /// </para>
        /// </summary>
        [Parameter(
            Mandatory = true,
            Position = 0,
            ValueFromPipeline = true,
            ParameterSetName = "online")]
        public Uri Url { get; set; }

        /// <summary>
        /// Exactly one of Path and Url is set, because they sit in separate mandatory parameter
        /// sets; a null Url therefore means the file-system set was chosen.
        /// </summary>
        protected override async Task<Void> Execute(Void param, CancellationToken ct)
        {
            var stream = Url == null ? GetFileStream(Path) : await this.GetStreamFromUrl();
            // The same name serves as the form field name and the file name of the uploaded part.
            var fileName = "Update";
            var content = new CapturedMultipartContent(new Flurl.Http.Configuration.FlurlHttpSettings()).AddFile(fileName, stream, fileName);

            await FlurlClient
                .Request()
                .SendAsync(
                    HttpMethod.Post,
                    content,
                    HttpCompletionOption.ResponseContentRead,
                    ct);

            return null;
        }

        /// <summary>
        /// The whole response is fetched before the upload starts. A failed download throws here,
        /// and the appliance is never contacted.
        /// </summary>
        private async Task<Stream> GetStreamFromUrl()
        {
            var request = WebRequest.Create(Url);
            var response = await request.GetResponseAsync();
            return response.GetResponseStream();
        }
    }
}
