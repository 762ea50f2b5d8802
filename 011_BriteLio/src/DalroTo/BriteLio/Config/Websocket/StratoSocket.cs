/*
 * Connects the device to a management server over a secure websocket, authenticates with a key and
 * the eth0 MAC address once the connection opens, and turns server actions into host operations.
 * Open stores the key before calling the base Open, because SendAuth runs from the OnOpened hook
 * and reads it. Incoming JSON is first read only for its type, then read again as the matching
 * response class. Auth replies set the authorized flag, and action replies are dispatched by name
 * to reboot, service restart or factory reset on the host. Every call and event is logged.
 */
using System.Security.Policy;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Hosting;

using Newtonsoft.Json;

namespace DalroTo.BriteLio.Config.Websocket
{
    public class StratoSocket : SimpleSocket, IStratodeskSocket
    {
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
            OnAction,
        }

        /// <summary>
        /// A value starting with http (which includes https) is parsed as a URI and reduced to its
        /// host; anything else is taken as the hostname as is, and the fixed websocket path is
        /// appended.
        /// </summary>
        public static Url CreateUrl(string server)
        {
            string hostname = server.StartsWith("http") ? new System.Uri(server).Host : server;
            return new Url($"wss://{hostname}/easyadmin/servlet/websocket");
        }
        
        public StratoSocket(
            ILogService logService,
            IHost host)
        {
            _host = host;
            _log = logService.GetHandler<StratoSocket>(this);
        }

        public void Open(Url url, string mKey)
        {
            _mKey = mKey;

            // Being authorized is only logged; the connection is still opened again.
            if(_isAuthorized)
            {
                _log.Write(Log.Open, "already authorized");
            }

            _log.Write(Log.Open, string.Empty);
            base.Open(url);
        }

        public override void Close()
        {
            _log.Write(Log.Close, string.Empty);
            base.Close();
        }

        public override void Send(string message)
        {
            _log.Write(Log.Send, message);
            base.Send(message);
        }

        public override void OnMessage(object sender, string msg)
        {
            _log.Write(Log.OnMessage, new { sender, msg });

            var response = JsonConvert.DeserializeObject<Response>(msg);
            
            // Type matching is case-sensitive; messages of any other type are only logged.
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
            _log.Write(Log.OnError, new { sender, msg });
        }

        public override void OnOpened(object sender, string msg)
        {
            _log.Write(Log.OnOpened, new { sender, msg });
            SendAuth();
        }

        public override void OnClose(object sender, string msg)
        {
            _log.Write(Log.OnClose, new { sender, msg });
        }

        private void OnAuth(AuthResponse data)
        {
            _log.Write(Log.OnAuth, data);
            // The status comes straight from the server reply, so a failed auth clears an earlier
            // authorization.
            _isAuthorized = data.status;
        }

        private void OnAction(ActionResposne data)
        {
            _log.Write(Log.OnAction, data);

            // Action names are lowercased first, so matching ignores case; names not listed fall
            // through without effect.
            switch (data.action.ToLower())
            {
                case "reboot":
                {
                    OnReboot();
                    break;
                }
                case "announce":
                {
                    OnAnnounce();
                    break;
                }
                case "factoryreset":
                {
                    OnFactoryReset();
                    break;
                }
                case "revokefactoryreset":
                {
                    // Not implemented
                    break;
                }
                case "textmsg":
                {
                    // Not implemented
                    break;
                }
                case "audiomsg":
                {
                    // Not implemented
                    break;
                }
                case "wol":
                {
                    // Not implemented
                    break;
                }
                case "autoassign":
                {
                    // Not implemented
                    break;
                }
            }
        }

        public void SendAuth()
        {
            // type and auth keep their field defaults, so each message is sent with type auth and
            // auth endpoint.
            var mAuth = new AuthMessage
            {
                mkey    = _mKey,
                macaddr = _host.GetEth0MAC()
            };

            _log.Write(Log.Send, mAuth.type);
            // Calls base.Send directly, so only the message type is logged and not the payload
            // with the key.
            base.Send(JsonConvert.SerializeObject(mAuth));
        }

        public void OnAnnounce()
        {
            _host.RestartStratodeskService();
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

        private string _mKey;
        private readonly IHost _host;
        private readonly ILogHandler _log;
        private bool _isAuthorized;

        public class AuthMessage
        {
            public string mkey;
            public string macaddr;
            public string type = "auth";
            public string auth = "endpoint";

            public AuthMessage()
            {
            }
        }

        /// <summary>
        /// Base shape used only to read the type field before the full deserialization.
        /// </summary>
        public class Response { public string type; }

        public class AuthResponse : Response { public bool status; }
        public class ActionResposne : Response
        {
            public object payload;
            public string action;
        }
    }
}
