/*
 * Reads and writes the gateway client's settings file and restarts the client service after each
 * save. An editor object parses the file text into a model and also builds new text from the
 * current text and a model. Because of this, a save reads the file before writing it back.
 * SaveData blocks until the service has been stopped, and started again when the settings are
 * enabled.
 */
using BriteLio.Common.Logging;
using BriteLio.Common.Sections;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.EzeepHubGateway;
using System;
using System.Threading.Tasks;
using System.IO;
using BriteLio.Config.File.Editor;

namespace BriteLio.Config.Data.Backend.ezeepGateway
{

    public class EzeepGatewayBackend : IEzeepGatewayBackend
    {
        /// <summary>
        /// The editor is created inside this instance and needs no injected dependencies. Load
        /// fills a fresh model from text; Save returns new text built from the current content and
        /// the model.
        /// </summary>
        private readonly EzHubGateWayEditor _ezeepConfigEditor = new EzHubGateWayEditor();

        private readonly string _path;
        private readonly ILogHandler _logHandler;
        private readonly IHost _host;

        /// <summary>
        /// The host, the settings, a non-blank gateway path and the log service are all required. A
        /// missing one throws ArgumentNullException during construction.
        /// </summary>
        public EzeepGatewayBackend(ISettings settings, ILogService logService, IHost host)
        {
            if (host == null) { throw new ArgumentNullException(nameof(host)); }
            if (settings == null) { throw new ArgumentNullException(nameof(settings)); }
            if (String.IsNullOrWhiteSpace(settings.EzHubGwPath)) { throw new ArgumentNullException(nameof(settings.EzHubGwPath)); }
            if (logService == null) { throw new ArgumentNullException(nameof(logService)); }

            _path = settings.EzHubGwPath;
            _host = host;
            _logHandler = logService.GetHandler<EzeepGatewayBackend>(this);
        }


        public EzeepHubGatewayBase LoadData()
        {
            using (new LogSection(_logHandler, "LoadData"))
            {
                // A missing file is logged and thrown as FileNotFoundException; no default
                // settings are returned.
                if (!_host.FileSystem.FileExists(_path))
                {
                    _logHandler.Error("FILE NOT FOUND - " + _path);
                    throw new FileNotFoundException(_path);
                }

                var content = _host.FileSystem.ReadAllText(_path);

                return _ezeepConfigEditor.Load(content, new EzeepHubGatewayBase());
            }
        }

        /// <summary>
        /// The write comes before the restart, so the service starts with the new file. Wait blocks
        /// the calling thread until the service commands finish, and any failure from them arrives
        /// wrapped in an AggregateException.
        /// </summary>
        public void SaveData(EzeepHubGatewayBase value)
        {
            using (new LogSection(_logHandler, "LoadData"))
            {
                WriteConfig(value);
                RestartEzeepGateWayClient(value).Wait();
            }
        }

        /// <summary>
        /// Starts from the current file text, which the editor receives together with the model.
        /// The returned text is exactly what was written.
        /// </summary>
        private string WriteConfig(EzeepHubGatewayBase value)
        {
            var content = _host.FileSystem.ReadAllText(_path);
            var newContent = _ezeepConfigEditor.Save(content, value);
            _host.FileSystem.WriteAllText(_path, newContent);

            return newContent;
        }


        /// <summary>
        /// When enabled, the service is stopped and then started. When disabled, it is only stopped
        /// and stays down.
        /// </summary>
        private async Task RestartEzeepGateWayClient(EzeepHubGatewayBase value)
        {
            if (value.Enabled)
            {
                await DebianService.ServiceAction(_host.Shell, DebianServiceName.ezhubgwclient, DebianServiceAction.Stop);
                await DebianService.ServiceAction(_host.Shell, DebianServiceName.ezhubgwclient, DebianServiceAction.Start);
                return;
            }

            await DebianService.ServiceAction(_host.Shell, DebianServiceName.ezhubgwclient, DebianServiceAction.Stop);
        }
    }
}
