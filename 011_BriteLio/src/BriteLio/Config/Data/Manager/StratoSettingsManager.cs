/*
 * Manages the Strato client settings. It reads them from an internal backend, falling back to a
 * new default object, and trims the server before saving internally. It pushes the settings to an
 * external backend and can restart that backend. It also checks through the host that a server is
 * reachable, using the current network and maintenance data, and opens a websocket to the
 * internally stored server with a given mkey. Server strings that start with http are reduced to
 * their URI host in both the check and the websocket path, and each step is logged under a private
 * L enum tag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Logging;
using BriteLio.Config.Data.Backend.Network;
using BriteLio.Config.Data.Backend.Strato;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Config.Hosting;
using BriteLio.Config.Websocket;
using BriteLio.Transport.Models.Strato;

namespace BriteLio.Config.Data.Manager
{
    public class StratoSettingsManager : DataManagerBase<StratoConfig>, IStratoSettingsManager
    {
        private readonly ILogHandler log;

        private readonly IInternStratoBackend _internBackend;

        private readonly IExternStratoBackend _externBackend;

        private readonly IHost _host;

        private readonly IStratodeskSocket _socket;

        private readonly IMaintenanceDataManager _maintenanceBackend;

        private readonly IexternalNetworkDataBackend _networkBackend;

        private const string MKeyError = "STRATODESK_ERROR_MKEY";

        private const string ServiceError = "STRATODESK_ERROR_SERVICE_TEST";

        public StratoSettingsManager(ILogService logsrv, IexternalNetworkDataBackend networkBackend, IMaintenanceDataManager maintenanceBackend, IInternStratoBackend internBackend,
            IExternStratoBackend externBackend, IHost host, IStratodeskSocket socket)
        {
            log = logsrv.GetHandler(this);
            _networkBackend = networkBackend;
            _maintenanceBackend = maintenanceBackend;
            _internBackend = internBackend;
            _externBackend = externBackend;
            _host = host;
            _socket = socket;
        }

        protected override StratoConfig GetInternalData()
        {
            this.log.Information(new { L.GetInternData });
            // A missing stored config gives a fresh StratoConfig, so this never returns null.
            return _internBackend.LoadData() ?? new StratoConfig();
        }

        protected override void SetExternalData(StratoConfig newdata, StratoConfig olddata)
        {
            this.log.Information(new { L.SetExternData });
            _externBackend.SaveData(newdata);
        }

        protected override void SetInternalData(StratoConfig newdata, StratoConfig olddata)
        {
            this.log.Information(new { L.SetInternData });
            // The trimmed value is written into the caller's object itself. A null Server throws
            // NullReferenceException here.
            newdata.Server = newdata.Server.Trim();
            _internBackend.SaveData(newdata);
        }

        public void Restart(StratoConfig config)
        {
            this.log.Information(new { L.Restart });
            _externBackend.Restart(config);
            return;
        }

        public bool CheckServer(StratoConfig config)
        {
            this.log.Information(new
            {
                L.CheckServer,
                Server = config.Server
            });
            var configServer = config.Server.Trim();
            // config.Server is overwritten, so the caller's object keeps the reduced host.
            config.Server = (configServer.StartsWith("http")) ? new Uri(configServer).Host : configServer;
            if (this._host.CheckStratodesk(config, this._networkBackend.LoadData(), this._maintenanceBackend.GetData()))
            {
                return true;
            }
            // The log records the trimmed original input, not the reduced host.
            this.log.Information(new
            {
                L.CheckServerError,
                Key = configServer
            });
            // Failure throws instead of returning false, so a normal return is always true. The
            // exception carries key STRATODESK_ERROR_PING, member ServerCheck and the reduced
            // server as its value.
            throw new ValidationException(new ValidationResult("STRATODESK_ERROR_PING", new string[]
            {
                "ServerCheck"
            }), null, config.Server);
        }
        public void StartWebsocket(string mkey)
        {
            this.log.Information(new { L.StartWebsocket });
            // The stored config is used, not a passed one, so the server must be saved before this
            // runs. A null load result or a null Server throws.
            var loaded = _internBackend.LoadData();
            string sdbase = loaded.Server.Trim();
            var sd_server = (sdbase.StartsWith("http")) ? new Uri(sdbase).Host : sdbase;
            this.log.Information(new
            {
                L.StartWebsocket,
                Server = sd_server
            });
            this._socket.Open(StratoSocket.CreateUrl(sd_server), mkey);
        }

        public string WebsocketInfo()
        {
            return this._socket.Status();
        }

        /// <summary>
        /// These are log tags; StartWebsocket is used by two log calls in the same method.
        /// </summary>
        private enum L
        {
            GetInternData,
            SetInternData,
            SetExternData,
            Restart,
            CheckServer,
            CheckServerError,
            StartWebsocket
        }
    }
}
