/*
 * Turns an EapConfig into a wpa_supplicant configuration file and places the certificates the
 * chosen EAP method needs on disk. SetData skips configs marked inactive, creates the target
 * directory when the file is missing, deploys certificates by EAP type through ICertificateLoader,
 * then renders and writes the file with WPASupplicantConfig. For TLS, the client certificate's
 * common name replaces both usernames before rendering, so certificate deployment has to come
 * first. Loading returns null.
 */
namespace DalroTo.BriteLio.Config.Data.Backend.Network
{
    using DalroTo.BriteLio.Common.Certificates;
    using DalroTo.BriteLio.Common.Extensions;
    using DalroTo.BriteLio.Common.Logging;
    using DalroTo.BriteLio.Config.File.Writer;
    using DalroTo.BriteLio.Config.Hosting;
    using DalroTo.BriteLio.Transport.Models.EAP;

    public class ExternWPADataBackend : FileDataBackendBase<EapConfig>, IExternWPADataBackend
    {
        private readonly ICertificateLoader _certLoader;

        private readonly IHost _host;

        private readonly ISettings _settings;

        public ExternWPADataBackend(ILogService logService, IHost host, ISettings settings, ICertificateLoader certLoader)
            : base(logService, host.FileSystem, settings.WpaSupplicantPath)
        {
            this._host = host;
            this._settings = settings;
            this._certLoader = certLoader;
        }

        /// <summary>
        /// Log code point used for every message written by SetData.
        /// </summary>
        public enum L
        {
            SetData = 0x000
        }

        protected override EapConfig GetData()
        {
            return null;
        }

        /// <inheritdoc />
        protected override void SetData(EapConfig data)
        {
            this._log.Write(L.SetData, data);

            string certUsername = "";
            // Only a config with IsActive false stops here; the existing file and certificates are
            // left as they were.
            if (data?.IsActive == false)
            {
                this._log.Write(L.SetData, "dont save data if not active.");
                return;
            }

            // When the target file does not exist yet, its parent directory is created before
            // anything is written.
            if (!this.Exists)
            {
                this._host.FileSystem.CreateDirectoryForFile(this.Path);
            }

            // TLS and TTLS deploy both the client and root certificates, but only TLS uses the
            // returned common name. PEAP deploys only the root certificate. Any other type deploys
            // nothing and leaves earlier certificate files in place.
            switch (data.SelectedType)
            {
                case EAPTypes.TLS:
                    // TLS needs a client certificate and the root authority
                    certUsername = this.deployCertificates(data);
                    break;
                case EAPTypes.TTLS:
                    this.deployCertificates(data);
                    break;
                case EAPTypes.PEAP:
                    this.deployRootCert(data);
                    break;
            }

            // certUsername stays empty for every type except TLS, so the usernames from the config
            // are kept. Under TLS, the certificate's common name overwrites both Username and
            // AnnonymusUsername.
            if (!string.IsNullOrEmpty(certUsername))
            {
                data.Username = certUsername;
                data.AnnonymusUsername = certUsername;
            }

            WPASupplicantConfig wpaFile = new WPASupplicantConfig(data, this._settings);
            this.SetFileText(wpaFile.Write());

            this._log.Write(L.SetData, $"Wrote {this.Path}");
        }

        /// <summary>
        /// Deploys the client certificate first, then the root certificate, and extracts the common
        /// name from the certificate text that the client deployment returned.
        /// </summary>
        private string deployCertificates(EapConfig eapConfig)
        {
            var cert = this.deployClientCert(eapConfig);
            this.deployRootCert(eapConfig);
            return CertificateExtension.ExtractCn(cert);
        }

        private void deployRootCert(EapConfig eapConfig)
        {
            // A blank root thumbprint removes any previously deployed root certificate, so no
            // earlier one stays at the configured path.
            if (string.IsNullOrWhiteSpace(eapConfig.RootCertThumbprint))
            {
                this._host.FileSystem.DeleteIfExists(this._settings.WpaSupplicantRootCertPath);
                return; // no root certificate needed.
            }
            
            // Deployed as PEM including the chain. The third argument is false here, as for the
            // client certificate file; only the key file call passes true.
            this._certLoader.Deploy(eapConfig.RootCertThumbprint, this._settings.WpaSupplicantRootCertPath, false, CertificateFormat.Pem | CertificateFormat.Chain);
        }

        private string deployClientCert(EapConfig eapConfig)
        {
            var cert = "";
            // A blank client thumbprint deletes both the certificate and the key file, and the
            // method returns an empty string.
            if (string.IsNullOrWhiteSpace(eapConfig.ClientCertThumbprint))
            {
                this._host.FileSystem.DeleteIfExists(this._settings.WpaSupplicantClientCertPath);
                this._host.FileSystem.DeleteIfExists(this._settings.WpaSupplicantClientCertKeyPath);
            }
            else
            {
                // The same thumbprint is deployed twice: once to the certificate path, keeping the
                // returned text for the common name, and once with true to the key path.
                cert = this._certLoader.Deploy(eapConfig.ClientCertThumbprint, this._settings.WpaSupplicantClientCertPath, false, CertificateFormat.Pem);
                this._certLoader.Deploy(eapConfig.ClientCertThumbprint, this._settings.WpaSupplicantClientCertKeyPath, true, CertificateFormat.Pem);
            }

            return cert;
        }
    }
}
