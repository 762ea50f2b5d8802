/*
 * Applies the web server certificate setting to nginx. When it is enabled, the certificate and key
 * are staged in /tmp, linked into nginx's ssl directory and checked with an nginx config test.
 * Only a passing test moves them into the persistent certificate directory. When it is disabled,
 * the persisted files are deleted. The tpconfigfiles service is restarted after every write,
 * whether it succeeded or threw. Reading is not supported and returns null.
 */
#region Using Directives

using BriteLio.Config.Hosting;
using BriteLio.Common.Certificates;
using BriteLio.Common.Logging;
using System;
using System.ComponentModel.DataAnnotations;
using BriteLio.Transport.Models.Certificate;

#endregion

namespace BriteLio.Config.Data.Backend.Service
{
    public class ExternNginxBackend : DataBackendBase<SslConfig>, IExternNginxBackend
    {
        #region Private Fields

        private readonly ICertificateLoader _certLoader;
        private readonly IHost _host;
        private readonly ILogHandler _log;
        /// <summary>
        /// The persistent certificate directory always ends in "/", so file names can be appended
        /// directly.
        /// </summary>
        private readonly string _persistent;
        private readonly string _crt = "nginx.crt";
        private readonly string _key = "nginx.key";
        private readonly string _temp = "/tmp/";

        #endregion

        #region Constructors

        public ExternNginxBackend(IHost host, ISettings settings, ICertificateLoader certLoader, ILogService logService)
        {
            if (host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }

            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            if (certLoader == null)
            {
                throw new ArgumentNullException(nameof(certLoader));
            }

            if (logService == null)
            {
                throw new ArgumentNullException(nameof(logService));
            }

            this._host = host;
            this._certLoader = certLoader;
            this._log = logService.GetHandler<ExternNginxBackend>(this);

            //certificate
            if (string.IsNullOrWhiteSpace(settings.NginxCertificateDirPath))
            {
                // Thrown without a parameter name when the certificate directory setting is null,
                // empty or whitespace.
                throw new ArgumentNullException();
            }

            // "/data/ssl" becomes "/data/ssl/", while "/data/ssl/" is kept as is.
            this._persistent = settings.NginxCertificateDirPath.EndsWith("/")
                ? settings.NginxCertificateDirPath
                : settings.NginxCertificateDirPath + "/";
        }

        #endregion

        #region Methods

        protected override SslConfig GetData()
        {
            return null;
        }

        protected override void SetData(SslConfig sslConfig)
        {
            try
            {
                if (sslConfig.UseWebServerCertificate)
                {
                    this.TestAndDeployCerts(sslConfig);
                }
                else
                {
                    this._host.FileSystem.DeleteIfExists(this._persistent + this._crt);
                    this._host.FileSystem.DeleteIfExists(this._persistent + this._key);
                }
            }
            finally
            {
                // Runs in finally, so the restart also follows a failed deployment or the
                // validation error; Wait blocks until the service action finishes.
                DebianService.ServiceAction(this._host.Shell, DebianServiceName.tpconfigfiles,
                    DebianServiceAction.Restart).Wait();
            }
        }

        private void TestAndDeployCerts(SslConfig sslConfig)
        {
            // The same certificate is deployed twice, into the .crt and .key staging files, with
            // only the final flag differing.
            this._certLoader.Deploy(sslConfig.WebServerCertificate, this._temp + this._crt, false);
            this._certLoader.Deploy(sslConfig.WebServerCertificate, this._temp + this._key, true);

            this._host.FileSystem.Link(this._temp + this._crt, "/etc/nginx/ssl/nginx.crt");
            this._host.FileSystem.Link(this._temp + this._key, "/etc/nginx/ssl/nginx.key");

            // On failure both staging files are removed and ValidationException
            // "ERROR_NGINX_CONFIG" is thrown, so the persistent files are left as they were.
            if (this._host.NginxConfigCheck())
            {
                this._host.FileSystem.MoveFile(this._temp + this._crt, this._persistent + this._crt, true);
                this._host.FileSystem.MoveFile(this._temp + this._key, this._persistent + this._key, true);
            }
            else
            {
                this._host.FileSystem.DeleteIfExists(this._temp + this._crt);
                this._host.FileSystem.DeleteIfExists(this._temp + this._key);

                throw new ValidationException("ERROR_NGINX_CONFIG");
            }

            // On success the service is restarted here and then again by the finally block in
            // SetData.
            DebianService.ServiceAction(this._host.Shell, DebianServiceName.tpconfigfiles,
                DebianServiceAction.Restart).Wait();
        }

        #endregion
    }
}
