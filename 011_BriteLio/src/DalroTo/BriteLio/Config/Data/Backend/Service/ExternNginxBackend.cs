/*
 * Deploys or removes the web server certificate used by nginx. SetData treats null as a default
 * SslConfig. When UseWebServerCertificate is set, the certificate goes to nginx.crt and its key to
 * nginx.key in the nginx certificate folder; otherwise both files are deleted. The tpconfigfiles
 * service is then restarted, and GetData returns null.
 */
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Common.Extensions;
using System;
using DalroTo.BriteLio.Common.Certificates;
using DalroTo.BriteLio.Transport.Models.Certificate;
using DalroTo.BriteLio.Transport.Models.General;
using DalroTo.BriteLio.Transport.Models.Service;

namespace DalroTo.BriteLio.Config.Data.Backend.Service
{
    public class ExternNginxBackend : DataBackendBase<SslConfig>, IExternNginxBackend
    {
        private readonly ICertificateLoader _certLoader;
        private readonly IHost _host;
        private readonly ISettings _settings;

        public ExternNginxBackend(IHost host,
            ISettings settings,
            ICertificateLoader certLoader)
        {
            // Dependencies are checked eagerly, so a missing one fails at construction rather than
            // on the first SetData.
            if (host == null)
                throw new ArgumentNullException(nameof(host));
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            if (certLoader == null)
                throw new ArgumentNullException(nameof(certLoader));

            _host = host;
            _certLoader = certLoader;
            _settings = settings;
        }

        protected override SslConfig GetData() => null;

        protected override void SetData(SslConfig value)
        {
            DeployCertificatesForNginx(value ?? new SslConfig());
        }

        private void DeployCertificatesForNginx(SslConfig sslConfig)
        {
            var path = _host.FileSystem.PathCombine(_settings.NginxCertificateDirPath, "nginx.crt");
            var privateKeyPath = _host.FileSystem.PathCombine(_settings.NginxCertificateDirPath, "nginx.key");
            if (sslConfig.UseWebServerCertificate)
            {
              // The same certificate is deployed twice: once with privateKey false to nginx.crt
              // and once with privateKey true to nginx.key, both in RsaKey format.
              _certLoader.Deploy(sslConfig.WebServerCertificate, path,
              privateKey: false,
              format: CertificateFormat.RsaKey
              );

              _certLoader.Deploy(sslConfig.WebServerCertificate, privateKeyPath,
              privateKey: true,
              format: CertificateFormat.RsaKey
              );

            }
            else
            {
                _host.FileSystem.DeleteIfExists(path);
                _host.FileSystem.DeleteIfExists(privateKeyPath);
            }

            // The restart follows both branches, so it also runs after a removal.
            _host.ServiceAction(DebianService.Names.tpconfigfiles, DebianServiceAction.Restart);
        }
    }
}
