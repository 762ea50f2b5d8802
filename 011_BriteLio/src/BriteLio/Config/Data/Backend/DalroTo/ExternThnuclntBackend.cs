/*
 * Bridges the service config model and an external print client: reads report a connection status
 * taken from the client's status files, and writes deploy certificates and replace the client's
 * config file. SetData runs in a fixed order. It builds a ThnuConfig with a freshly incremented
 * counter and the two certificate paths, places or removes the certificates, then writes the
 * config. The config is rendered to memory, written to a temp file and moved over thnuclnt.conf
 * with a shell mv, and any failure in that step surfaces as a SelroliaException. GetData builds a
 * new object on every call and keeps nothing between calls.
 */
#region Using Directives

using Newtonsoft.Json;
using BriteLio.Config.File.Writer;
using BriteLio.Config.Hosting;
using BriteLio.Common;
using BriteLio.Common.Certificates;
using BriteLio.Common.Extensions;
using BriteLio.Common.Hosting;
using BriteLio.Transport;
using BriteLio.Transport.Translation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BriteLio.Transport.Models.Service;

#endregion

namespace BriteLio.Config.Data.Backend.DalroTo
{
    public class ExternThnuclntBackend : DataBackendBase<ServiceConfig>, IExternThnuclntBackend
    {
        #region Private Fields

        /// <summary>
        /// Writes the PEM files for the root and client print certificates into the client's config
        /// directory.
        /// </summary>
        private readonly ICertificateLoader _certLoader;
        private readonly IHost _host;
        /// <summary>
        /// Supplies the client config directory, the counter file path and the process directory
        /// scanned for status files.
        /// </summary>
        private readonly ISettings _settings;

        #endregion

        #region Constructors

        /// <summary>
        /// All three dependencies are checked before any field is set.
        /// </summary>
        public ExternThnuclntBackend(IHost host, ISettings settings, ICertificateLoader certLoader)
        {
            if (host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }

            if (certLoader == null)
            {
                throw new ArgumentNullException(nameof(certLoader));
            }

            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            this._host = host;
            this._certLoader = certLoader;
            this._settings = settings;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Read anew each time: the print client changes its status files.
        /// </summary>
        public override ServiceConfig LoadData() => GetData();

        /// <summary>
        /// Only the connection status is filled in; every other part of the returned ServiceConfig
        /// keeps its defaults.
        /// </summary>
        protected override ServiceConfig GetData()
        {
            return new ServiceConfig
            {
                DalroToConfig = new DalroToConfig
                {
                    Con = new DalroToConConfig
                    {
                        ConnectionStatus = this.GetConnectionServiceStatus()
                    }
                }
            };
        }

        protected override void SetData(ServiceConfig value)
        {
            // Both certificate paths are fixed file names in the client config directory, so each
            // write replaces the same two files.
            var clientPrintCertPath = this._host.FileSystem.PathCombine(this._settings.ThnuClientServiceConfigDirectory,
                "client.pem");

            var rootPrintCertPath =
                this._host.FileSystem.PathCombine(this._settings.ThnuClientServiceConfigDirectory, "root.pem");

            // The counter is taken before any file is touched, so a write that fails later has
            // still used up a counter value.
            var config = new ThnuConfig(value, this.GetIncrementedCounter(), clientPrintCertPath, rootPrintCertPath,
                this._settings);
            // Certificates are placed before the config is written, so the new config is only
            // written once its certificate files are in place.
            this.DeployCertificates(config);

            this.SaveThnuConfig(config);
        }

        private void DeployCertificates(ThnuConfig config)
        {
            this.MoveOrDelete(config.ServiceConfig.SslConfig.UseRootPrintCertificate,
                config.ServiceConfig.SslConfig.RootPrintCertificate, config.RootPrintCertificatePath);
            this.MoveOrDelete(config.ServiceConfig.SslConfig.UseClientPrintCertificate,
                config.ServiceConfig.SslConfig.ClientPrintCertificate, config.ClientPrintCertificatePath);
        }

        /// <summary>
        /// When use is true, the certificate is deployed to path plus ".temp" and then moved over
        /// path, so path is only replaced once deployment has finished. When use is false, any file
        /// at path is removed.
        /// </summary>
        private void MoveOrDelete(bool use, string fingerprint, string path)
        {
            if (use)
            {
                this._certLoader.Deploy(fingerprint, path + ".temp", true);
                this._host.FileSystem.MoveFile(path + ".temp", path, true);
            }
            else
            {
                this._host.FileSystem.DeleteIfExists(path);
            }
        }

        private void SaveThnuConfig(ThnuConfig config)
        {
            // The whole config is rendered into memory first, so a rendering error leaves the
            // existing file untouched.
            using (var sw = new StringWriter())
            {
                config.Write(sw, Global.THEME);
                sw.Flush();

                // The catch also wraps the SelroliaException thrown for a non-zero mv exit code.
                // Every failure in this block therefore ends as the same error key, and the inner
                // exception's detail is dropped.
                try
                {
                    using (ITempFile tempFile = this._host.FileSystem.MakeTempFile())
                    {
                        // Permissions are set on the temp file before its content is written, so
                        // the file already carries them when mv puts it in place.
                        this._host.FileSystem.Chmod(tempFile.Path, 420);
                        this._host.FileSystem.WriteAllText(tempFile.Path, sw.ToString());

                        // The target is the directory setting joined by plain concatenation, so
                        // that setting must end with a separator.
                        if (this._host.Shell.RunCommand("mv", "-f", tempFile.Path,
                            this._settings.ThnuClientServiceConfigDirectory + "thnuclnt.conf").ExitCode != 0)
                        {
                            throw new SelroliaException(TranslationKey.ERROR_THNU_CONFIG);
                        }
                    }

                    return;
                }
                catch (Exception)
                {
                    throw new SelroliaException(TranslationKey.ERROR_THNU_CONFIG);
                }
            }
        }

        /// <summary>
        /// With no path it runs thnuchk -S; with a path it runs thnuchk -p on the path's directory.
        /// It returns true only for exit code 0.
        /// </summary>
        private bool ValidateThnuclntConf(string path = null)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return this._host.Shell.RunCommand("thnuchk", "-S").ExitCode == 0;
            }

            return this._host.Shell.RunCommand("thnuchk", "-p", Path.GetDirectoryName(path)).ExitCode == 0;
        }

        /// <summary>
        /// Reads a JSON object such as {"Counter":4} from the counter file, adds one, writes
        /// {"Counter":5} back and returns 5. With no file it starts at 0 and returns 1. Any
        /// exception returns 0, whether or not the file was already rewritten.
        /// </summary>
        private ulong GetIncrementedCounter()
        {
            try
            {
                var path = this._settings.ThnuClntCounterPath;

                ulong counter = 0;

                if (this._host.FileSystem.FileExists(path))
                {
                    counter = JsonConvert.DeserializeAnonymousType(this._host.FileSystem.ReadAllText(path),
                        new { Counter = counter }).Counter;
                }

                counter += 1;

                var text = JsonConvert.SerializeObject(new { Counter = counter });

                this._host.FileSystem.WriteAllText(path, text);

                return counter;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Scans every file matched by "socket" under the process directory. The first file reading
        /// "connected" is returned at once. Otherwise Disconnected beats Up, and Up beats Down:
        /// files with "up" and "disconnected" give Disconnected. No files, blank files or unknown
        /// words give Down.
        /// </summary>
        private CsConnectionStatus GetConnectionServiceStatus()
        {
            var statuses = new List<CsConnectionStatus>();

            var files = this._host.FileSystem.GetFilesRecursive(this._settings.ThnuClntdProcessDir, "socket");
            foreach (var file in files)
            {
                if (file != null)
                {
                    // Whitespace is trimmed, so "up\n" matches "up"; the switch is case-sensitive,
                    // so "Up" is ignored.
                    var value = this._host.FileSystem.ReadAllText(file)?.Trim();

                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        switch (value)
                        {
                            case "connected":
                                return CsConnectionStatus.Connected;

                            case "down":
                                statuses.Add(CsConnectionStatus.Down);
                                break;

                            case "up":
                                statuses.Add(CsConnectionStatus.Up);
                                break;

                            case "disconnected":
                                statuses.Add(CsConnectionStatus.Disconnected);
                                break;
                        }
                    }
                }
            }

            if (statuses.Any(s => CsConnectionStatus.Disconnected.Equals(s)))
            {
                return CsConnectionStatus.Disconnected;
            }

            if (statuses.Any(s => CsConnectionStatus.Up.Equals(s)))
            {
                return CsConnectionStatus.Up;
            }

            return CsConnectionStatus.Down;
        }

        #endregion
    }
}
