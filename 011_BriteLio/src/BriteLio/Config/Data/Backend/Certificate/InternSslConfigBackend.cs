/*
 * Stores SslConfig as JSON in SslConfig.json under the hub config folder through the JSON backend
 * base, clearing the root print certificate on the way in and on the way out. As a result, the
 * value handed to the base save and the value returned by load both have the flag off and the
 * certificate empty.
 */
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Data.Backend;
using BriteLio.Config.Data.Backend.Certificate;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Certificate;

namespace BriteLio.Config.Data.Backend.Certificate
{
    /// <summary>
    /// Backend for the interns ssl configuration.
    /// </summary>
    public class InternSslConfigBackend : JsonDataBackendBase<SslConfig>
                                        , IInternSslConfigBackend
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InternSslConfigBackend"/> class.
        /// </summary>
        public InternSslConfigBackend(ILogService logService,
                                      IFileSystem fileSystem, 
                                      ISettings settings)
            : base(logService, fileSystem, settings.HubConfigFolderPath + "SslConfig.json")
        {
        }

        /// <inheritdoc />
        public override void SaveData(SslConfig value)
        {
            // The scrub changes the caller's object in place, so after saving the caller also sees
            // the certificate cleared.
            value = RemoveRootCertificate(value);

            base.SaveData(value);
        }

        /// <inheritdoc />
        public override SslConfig LoadData()
        {
            var c = base.LoadData();

            return RemoveRootCertificate(c);
        }

        /// <summary>
        /// A null value passes through untouched; otherwise the same instance is changed and
        /// returned.
        /// </summary>
        private SslConfig RemoveRootCertificate(SslConfig data) 
        {
            if (data != null)
            {
                data.UseRootPrintCertificate = false;
                data.RootPrintCertificate = "";
            }
            return data;
        }
    }
}
