/*
 * Bridges the service configuration to an external print client. Reading reports only the client's
 * connection state, gathered from status files named socket. Saving builds a ThnuConfig, deploys
 * or removes the two certificate files, and hands the rendered configuration to a helper script
 * through bash. SetData runs its steps in a fixed order: take the next value of a persistent
 * counter, place the certificates beside the client configuration, then run the helper, so the
 * certificate files are in place before the helper sees the new config. Caching and the semaphore
 * come from DataBackendBase, which calls these overrides.
 */
using System;
using System.IO;
using System.Linq;
using DalroTo.BriteLio.Common.Certificates;
using DalroTo.BriteLio.Common.Extensions;
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Config.File.Writer;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.Service;

namespace DalroTo.BriteLio.Config.Data.Backend.DalroTo
{
    public class ExternThnuclntBackend : DataBackendBase<ServiceConfig>, IExternThnuclntBackend
    {
        #region c'tor

        private readonly ICertificateLoader         _certLoader;
        private readonly IHost                      _host;
        private readonly ISettings                  _settings;
        private readonly IFileSystem                _fs;

        /// <summary>
        /// Every dependency is required; a null one fails here with ArgumentNullException instead
        /// of later inside GetData or SetData.
        /// </summary>
        public ExternThnuclntBackend(IHost host, ISettings settings, ICertificateLoader certLoader, IFileSystem fs)
        {
            if (host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }

            if (certLoader == null)
            {
                throw new ArgumentNullException(nameof(certLoader));
            }

            if (fs == null)
            {
                throw new ArgumentNullException(nameof(fs));
            }

            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            _host       = host;
            _certLoader = certLoader;
            _fs         = fs;
            _settings   = settings;
        }

        #endregion

        /// <summary>
        /// Only the connection status is filled in; the other ServiceConfig parts keep their
        /// defaults. After a SaveData, the base class returns the saved object from its cache
        /// instead of calling this again.
        /// </summary>
        protected override ServiceConfig GetData()
        {
            var result = new ServiceConfig
                         {
                             DalroToConfig = new DalroToConfig
                                               {
                                                   Con = new DalroToConConfig
                                                         {
                                                             ConnectionStatus = GetConnectionServiceStatus()
                                                         }
                                               }
                         };

            return result;
        }

        protected override void SetData(ServiceConfig value)
        {
            //Path of certs: the certs files need to be located in same path as thnuclnt.conf
            var clientPrintCert = _host.FileSystem.PathCombine(_settings.ThnuClientServiceConfigDirectory, "client.pem");
            var rootPrintCert   = _host.FileSystem.PathCombine(_settings.ThnuClientServiceConfigDirectory, "root.pem");

            // The counter is incremented and persisted before anything is deployed, so a failed
            // deployment or helper run still uses up that number.
            var thnuClientConfig = new ThnuConfig(value, GetIncrementedCounter(), clientPrintCert, rootPrintCert, _settings);
            
            DeployCertificates(thnuClientConfig);

            SaveThnuConfig(thnuClientConfig);
        }

        #region helper

        /// <summary>
        /// The root certificate is handled before the client one; each Use flag decides on its own
        /// whether its file is written or removed.
        /// </summary>
        private void DeployCertificates(ThnuConfig config)
        {
            MoveOrDelete(
                config.ServiceConfig.SslConfig.UseRootPrintCertificate,
                config.ServiceConfig.SslConfig.RootPrintCertificate,
                config.RootPrintCertificatePath);

            MoveOrDelete(
                config.ServiceConfig.SslConfig.UseClientPrintCertificate,
                config.ServiceConfig.SslConfig.ClientPrintCertificate,
                config.ClientPrintCertificatePath);
        }

        /// <summary>
        /// When use is false, any file left at path from an earlier save is removed.
        /// </summary>
        private void MoveOrDelete(Boolean use, String fingerprint, String path)
        {
            if (use)
            {
                // Write to temp file
                _certLoader.Deploy(fingerprint, path + ".temp", true, CertificateFormat.Pkcs12NoPassword);
                // Deploy writes to path.temp, which is then moved over path with overwrite, so a
                // Deploy that throws leaves the existing file at path untouched.
                _host.FileSystem.MoveFile(path + ".temp", path, true);
            }
            else
            {
                _host.FileSystem.DeleteIfExists(path);
            }
        }

        private void SaveThnuConfig(ThnuConfig config)
        {
            using (var sw = new StringWriter())
            {
                // The rendered text depends on the global Theme as well as on the config.
                config.Write(sw, Transport.Models.Global.Theme);

                sw.Flush();

                using (var tempFile = _host.FileSystem.MakeTempFile())
                {
                    // In the command below, each single quote in the temp path is rewritten as
                    // '\'' so the path stays one single-quoted shell word; for example, a path a'b
                    // becomes 'a'\''b'. The helper reads the file, so it runs inside this using
                    // block, before the temp file object is disposed.
                    _host.FileSystem.WriteAllText(tempFile.Path, sw.ToString());

                    // Execute Helper script with config
                    var result = _host.Shell.RunCommand(
                        "bash", 
                        "-c", 
                        $"cat '{tempFile.Path.Replace("'", "'\\''")}' | {_settings.ThnuClntConfigHelperPath}");

                    // A nonzero exit aborts the save with a translated error; because SetData
                    // throws before the base class assigns its cache, the cached instance keeps
                    // its old value.
                    if (result.ExitCode != 0)
                    {
                        throw new SelroliaException(Transport.Translation.TranslationKey.Error_External_Thnuclient);
                    }
                }
            }
        }

        /// <summary>
        /// The counter is kept as JSON such as {"Counter":41} at ThnuClntCounterPath. That file
        /// yields 42, which is written back and returned, and a missing file gives 1. Any exception
        /// while reading, parsing or writing makes the method return 0 instead of failing the save.
        /// </summary>
        private UInt64 GetIncrementedCounter()
        {
            try
            {
                var path = _settings.ThnuClntCounterPath;

                //reading serial
                var serialCounter = 0UL;
                if (_host.FileSystem.FileExists(path))
                {
                    serialCounter = Newtonsoft.Json.JsonConvert.DeserializeAnonymousType(
                        _host.FileSystem.ReadAllText(path),
                        new { Counter = 0UL })
                            .Counter;
                }

                //write incremented serial
                serialCounter++;
                _host.FileSystem.WriteAllText(
                    path,
                    Newtonsoft.Json.JsonConvert.SerializeObject(new { Counter = serialCounter }));

                return serialCounter;
            }
            catch(Exception)
            {
                return 0UL;
            }
        }

        /// <summary>
        /// Reads every file named socket below ThnuClntdProcessDir, each holding one status word. A
        /// single "connected" wins at once; otherwise Disconnected beats Up, and Up beats Down.
        /// Empty files and unknown words are ignored, so when no file is usable the result is Down.
        /// For example, up, down and disconnected give Disconnected, while up and down give Up.
        /// </summary>
        private CsConnectionStatus GetConnectionServiceStatus()
        {
            var connectionStati = new System.Collections.Generic.List<CsConnectionStatus>();

            var files = _fs.GetFilesRecursive(_settings.ThnuClntdProcessDir, "socket");

            foreach (var entry in files)
            {
                if (entry == null)
                {
                    continue;
                }

                // Surrounding whitespace is trimmed, but matching is case-sensitive, so a file
                // holding Connected with a capital C is ignored.
                var csStatus = _fs.ReadAllText(entry)?.Trim();
                if (String.IsNullOrWhiteSpace(csStatus))
                {
                    continue;
                }

                switch (csStatus)
                {
                    case "connected":
                        {
                            // If just one entry is connected we return connected.
                            return CsConnectionStatus.Connected;
                        }
                    case "down":
                        connectionStati.Add(CsConnectionStatus.Down);
                        break;
                    case "up":
                        connectionStati.Add(CsConnectionStatus.Up);
                        break;
                    case "disconnected":
                        connectionStati.Add(CsConnectionStatus.Disconnected);
                        break;
                }
            }

            // Return disconnected, if any of processes is disconnected.
            if (connectionStati.Any(s => CsConnectionStatus.Disconnected.Equals(s)))
            {
                return CsConnectionStatus.Disconnected;
            }

            // Return up, if any of processes is up.
            if (connectionStati.Any(s => CsConnectionStatus.Up.Equals(s)))
            {
                return CsConnectionStatus.Up;
            }

            // Return down otherwise.
            return CsConnectionStatus.Down;
        }
        #endregion
    }
}
