/*
 * Loads and saves the ezeep hub gateway settings stored as text at EzHubGwPath, using
 * EzHubGateWayEditor to parse and rewrite that text. LoadData throws FileNotFoundException when
 * the file is absent. SaveData reads the current text, has the editor produce new text from it and
 * the values, and writes that back. It then stops the ezhubgwclient service, starting it again
 * only when the settings are enabled.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Common.Sections;
using DalroTo.BriteLio.Config.File.Editor;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.Backend;
using DalroTo.BriteLio.Transport.Models.EzeepHubGateway;

namespace DalroTo.BriteLio.Config.Data.Backend.ezeepGateway
{
    public class EzeepGatewayBackend : IEzeepGatewayBackend
    {
        private readonly string _path;
        private readonly ILogHandler _logHandler;
        private readonly IHost _host;

        private readonly EzHubGateWayEditor _ezeepConfigEditor = new EzHubGateWayEditor();

        /// <summary>
        /// Dependencies and the path are validated up front, so later calls use them without null
        /// checks. A blank EzHubGwPath is rejected with ArgumentNullException under that property's
        /// name.
        /// </summary>
        public EzeepGatewayBackend(ISettings settings, ILogService logService, IHost host)
        {
            if (host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }

            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            if (string.IsNullOrWhiteSpace(settings.EzHubGwPath))
            {
                throw new ArgumentNullException(nameof(settings.EzHubGwPath));
            }

            if (logService == null)
            {
                throw new ArgumentNullException(nameof(logService));
            }

            this._path = settings.EzHubGwPath;
            this._host = host;
            this._logHandler = logService.GetHandler<EzeepGatewayBackend>(this);
        }

        public EzeepHubGatewayBase LoadData()
        {
            using (new LogSection(_logHandler, "LoadData"))
            {
                // A missing file is logged and thrown rather than answered with a default object.
                if (!_host.FileSystem.FileExists(_path))
                {
                    _logHandler.Write(L.Error, $"FILE NOT FOUND - {_path}");
                    throw new FileNotFoundException(_path);
                }

                string text = _host.FileSystem.ReadAllText(_path);
                return _ezeepConfigEditor.Load(text);
            }
        }

        public void SaveData(EzeepHubGatewayBase value)
        {
            using (new LogSection(_logHandler, "LoadData"))
            {
                // The file is written before the service is touched, so a restarted client starts
                // against the new settings.
                this.WriteConfig(value);
                this.RestartEzeepGateWayClient(value);
            }
        }

        /// <summary>
        /// The editor receives the current file text along with the new values, so the written text
        /// is derived from the existing file rather than built from the values alone. Returns the
        /// text that was written.
        /// </summary>
        private string WriteConfig(EzeepHubGatewayBase value)
        {
            string text = this._host.FileSystem.ReadAllText(this._path);
            string text2 = this._ezeepConfigEditor.Save(text, value);
            this._host.FileSystem.WriteAllText(this._path, text2);
            return text2;
        }

        /// <summary>
        /// When enabled, Stop followed by Start acts as a restart, whether or not the service was
        /// running. When disabled, only Stop runs and the service stays down.
        /// </summary>
        private void RestartEzeepGateWayClient(EzeepHubGatewayBase value)
        {
            if (!value.Enabled)
            {
                this._host.ServiceAction(DebianService.Names.ezhubgwclient, DebianServiceAction.Stop);
                return;
            }
            this._host.ServiceAction(DebianService.Names.ezhubgwclient, DebianServiceAction.Stop);
            this._host.ServiceAction(DebianService.Names.ezhubgwclient, DebianServiceAction.Start);
        }
    }
}
