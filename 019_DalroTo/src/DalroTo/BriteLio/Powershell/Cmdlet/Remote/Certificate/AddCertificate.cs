/*
 * Uploads a local certificate file to the server's Certificate controller as a multipart post. The
 * path can be given by position or through the pipeline, and the cmdlet writes nothing back.
 */
using BriteLio.Transport.Models.Certificate;
using System;
using System.IO;
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Certificate
{
    [Cmdlet(VerbsCommon.Add, NounPrefix + "Certificate")]
    public class AddCertificate : CmdletBase<Void, Void>
    {
        public AddCertificate() : base(controllerName: "Certificate",
                                       method: "UploadUnconfirmedCertificate") { }

        [Parameter(
            Mandatory = true,
            Position = 0,
            ValueFromPipeline = true)]
        public string Path { get; set; }

        protected override async Task<Void> Execute(Void param, CancellationToken ct)
        {
            // A null, empty or whitespace path is rejected here, before any file is opened or any
            // request is sent.
            if (string.IsNullOrWhiteSpace(this.Path))
            {
                throw new ArgumentException("Path is not defined.");
            }
            // Only the file name part is sent as the upload name, so the local directory never
            // reaches the server.
            string fileName = System.IO.Path.GetFileName(this.Path);
            FileStream stream = new System.IO.FileStream(this.Path, FileMode.Open, FileAccess.Read);

            await AsyncPostMultipart(fileName, stream, ct);

            // Because the result type is Void, there is no response value to return or write.
            return null;
        }
    }
}
