/*
 * Connects the hub to a management service over a websocket. Once the connection opens, it sends
 * an auth message with the stored key and the eth0 MAC and records whether the server accepted it.
 * Incoming action messages become host operations such as reboot and factory reset. Incoming JSON
 * is first read for its type field and then read again as the matching message class.
 */
using System;
using Newtonsoft.Json;
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;

namespace BriteLio.Config.Websocket
{
    /// <summary>
    /// StratoSocket Class
    /// </summary>
    public class StratoSocket : SimpleSocket, IStratodeskSocket
    {
        private string _mKey;
        private readonly IHost _host;
        private readonly ILogHandler _log;
        private bool _isAuthorized;
        private enum Log
        {
            Open,
            Close,
            Send,
            OnMessage,
            OnError,
            OnOpened,
            OnClose,
            OnAuth,
            OnAction
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StratoSocket" />
        /// class.
        /// </summary>
        /// <param name="logService">The log service.</param>
        /// <param name="host">The host.</param>
        public StratoSocket(ILogService logService, IHost host)
        {
            _host = host;
            _log = logService.GetHandler<StratoSocket>(this);
        }

        /// <summary>
        /// Create a full Url for the socket
        /// </summary>
        /// <param name="server"></param>
        /// <returns></returns>
        public static Uri CreateUrl(string server)
        {
            // Anything starting with http is reduced to its host, so scheme, port and path are
            // dropped, while a bare name is used as is; an input with host hub and port 8443
            // yields the websocket path on hub at the default port.
            var host = server.StartsWith("http")
                ? new Uri(server).Host
                : server;
            return new Uri($"ws://{host}/easyadmin/servlet/websocket");
        }

        public void Open(Uri url, string mkey)
        {
            _mKey = mkey;

            // Being already authorized only logs; the socket is still rebuilt and opened, and auth
            // is sent again when it opens.
            if (_isAuthorized)
            {
                _log.Information("already authorized");
            }

            _log.Information($"");

            Open(url);
        }

        public override void Close()
        {
            _log.Information(Log.Close);
            base.Close();
        }

        public override void Send(string message)
        {
            _log.Information(new { Log.Send, message });
            base.Send(message);
        }

        public override void OnMessage(object sender, string msg)
        {
            _log.Information(new { Log.OnMessage, sender, msg });

            // Messages with an unknown type, or with no type, fall through both checks and are
            // ignored after logging.
            var response = JsonConvert.DeserializeObject<Response>(msg);

            if ("auth".Equals(response.type))
            {
                OnAuth(JsonConvert.DeserializeObject<AuthResponse>(msg));
            }

            if ("action".Equals(response.type))
            {
                OnAction(JsonConvert.DeserializeObject<ActionResposne>(msg));
            }
        }

        public override void OnError(object sender, string msg)
        {
            _log.Information(new { Log.OnError, sender, msg });
        }

        public override void OnOpened(object sender, string msg)
        {
            _log.Information(new { Log.OnOpened, sender, msg });
            // Auth is sent as soon as the connection opens, which is why the key must be stored by
            // Open beforehand; the server's reply later sets the authorized flag.
            SendAuth();
        }

        public override void OnClose(object sender, string msg)
        {
            _log.Information(new { Log.OnClose, sender, msg });
        }

        private void OnAuth(AuthResponse data)
        {
            _log.Information(new { Log.OnAuth, data });
            // The flag follows the server's status on every reply, so a later rejected auth clears
            // it.
            _isAuthorized = data.status;
        }

        private void OnAction(ActionResposne data)
        {
            _log.Information(new { Log.OnAction, data });

            // Matching ignores case, so FactoryReset reaches the factory reset branch; any other
            // action is ignored.
            switch (data.action.ToLower())
            {
                case "announce":
                    OnAnnounce();
                    break;
                case "reboot":
                    OnReboot();
                    break;
                case "factoryreset":
                    OnFactoryReset();
                    break;
            }
        }

        /**
         * Send Auth with MAC address to Stratdesk Service
         */

        /// <summary>
        /// Sends the authentication.
        /// </summary>
        public void SendAuth()
        {
            var authMessage = new AuthMessage
            {
                mkey = _mKey,
                macaddr = _host.GetEth0MAC()
            };

            _log.Information(new { Log.Send, authMessage.type });
            // Going through base.Send skips the overridden Send, which would log the whole message
            // including the key; only the type is logged here.
            base.Send(JsonConvert.SerializeObject(authMessage));
        }

        /// <summary>
        /// Called when [announce].
        /// </summary>
        public void OnAnnounce()
        {
            // Blocks the caller until the restart task completes.
            _host.Shell.RestartStratodeskService().Wait();
        }

        public void OnReboot()
        {
            _host.Reboot();
        }

        private void OnFactoryReset()
        {
            // The acknowledgement is sent before the reset starts.
            _host.AcknowledgeStratodesk(11);
            _host.FactoryReset();
        }

        /// <summary>
        /// AuthMessage Class
        /// </summary>
        public class AuthMessage
        {
            /// <summary>
            /// Newtonsoft serializes these public fields under their own names, so type and auth
            /// always go out with their fixed default values.
            /// </summary>
            public string mkey;
            public string macaddr;
            public string type = "auth";
            public string auth = "endpoint";
        }

        /// <summary>
        /// Response Class
        /// </summary>
        public class Response
        {
            public string type;
        }

        /// <summary>
        /// AuthResponse Class
        /// </summary>
        public class AuthResponse : Response
        {
            public bool status;
        }

        /// <summary>
        /// ActionResposne Class
        /// </summary>
        public class ActionResposne : Response
        {
            public object payload;
            public string action;
        }
    }
}
