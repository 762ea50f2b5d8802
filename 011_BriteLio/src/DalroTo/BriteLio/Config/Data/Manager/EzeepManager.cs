/*
 * Connects ezeep configuration to two backends: a stored-config backend for loading and saving
 * EzeepConfig, and a network backend for sign-in, pairing, publishing and online or offline state.
 * SetInternData saves only when one of four server or client fields has changed, and it copies
 * them into the old config before saving it, so that config's other fields are kept. Online,
 * Offline, Publish and PublishPrinters reach the network only when HasAccessToken finds a stored
 * token.
 */
namespace DalroTo.BriteLio.Config.Data.Manager
{
    using Backend.ezeep;
    using Common.Logging;
    using Transport.Models.Ezeep;

    public class EzeepManager : DataManagerBase<EzeepConfig>, IEzeepManager
    {
        private readonly IExternalEzeepBackend _ezeepBackend;
        private readonly INetworkEzeepBackend _ezeepNetworkBackend;
        private readonly ILogHandler _log;

        public EzeepManager(IExternalEzeepBackend ezeepBackend, INetworkEzeepBackend ezeepNetwork, ILogService log)
        {
            _ezeepBackend = ezeepBackend;
            _ezeepNetworkBackend = ezeepNetwork;
            _log = log.GetHandler(this);
        }

        protected override EzeepConfig GetInternData()
        {
            return _ezeepBackend.LoadData();
        }

        protected override void SetExternData(EzeepConfig newData, EzeepConfig oldData)
        {
        }

        protected override void SetInternData(EzeepConfig newData, EzeepConfig oldData)
        {
            // If either config is null, the method logs a skip and saves nothing, because the
            // comparisons below need both.
            if ((newData == null) || (oldData == null))
            {
                _log.Write(L.Skip, "SetInternData");
                return;
            }

            // Each comparison calls Equals on the new value, so these four fields are expected to
            // be non-null in newData.
            var authServer = newData.AuthServer.Equals(oldData.AuthServer);
            var connServer = newData.ConnServer.Equals(oldData.ConnServer);
            var printingServer = newData.PrintingServer.Equals(oldData.PrintingServer);
            var clientId = newData.ClientId.Equals(oldData.ClientId);

            if (!authServer || !connServer || !printingServer || !clientId)
            {
                // The changes are written into oldData instead of saving newData, so stored fields
                // outside these four, such as AccessToken, stay as they are. For example, a change
                // to ClientId alone still copies all four fields and saves once.
                oldData.AuthServer = newData.AuthServer;
                oldData.ConnServer = newData.ConnServer;
                oldData.PrintingServer = newData.PrintingServer;
                oldData.ClientId = newData.ClientId;
                _log.Write(L.Save, "SetInternData");
                _ezeepBackend.SaveData(oldData);
            }
        }

        public EzeepConfig SignIn(EzeepConfig config)
        {
            // The token is polled first with the given config. Publish then returns the config
            // that replaces the argument, and printers are published last. The caller gets the
            // config from Publish, not the one it passed in.
            _ezeepNetworkBackend.PollToken(config);

            config = _ezeepNetworkBackend.Publish();
            _ezeepNetworkBackend.PublishPrinters();

            return config;
        }

        public void DeleteConnector()
        {
            _ezeepNetworkBackend.Delete();
        }

        public void SignOut()
        {
            // After signing out, a new pairing code is requested at once.
            _ezeepNetworkBackend.SignOut();
            _ezeepNetworkBackend.GetPairingCode();
        }

        public void Offline()
        {
            if (HasAccessToken())
            {
                _ezeepNetworkBackend.Offline();
            }
            else
            {
                _log.Write(L.Skip, $"skipping - {nameof(Offline)} - no access token");
            }
        }

        public void Online()
        {
            if (HasAccessToken())
            {
                _ezeepNetworkBackend.Online();
            }
            else
            {
                _log.Write(L.Skip, $"skipping - {nameof(Online)} - no access token");
            }
        }

        public void TriggerPairing()
        {
            _ezeepNetworkBackend.GetPairingCode();
        }

        public void Publish()
        {
            // The log entry is written before the token check, so it appears even when publishing
            // is skipped.
            _log.Write(L.Publish, nameof(Publish));
            if (HasAccessToken())
            {
                _ezeepNetworkBackend.Publish();
                return;
            }

            _log.Write(L.Skip, $"skipping - {nameof(Publish)} - no access token");
        }

        public void PublishPrinters()
        {
            _log.Write(L.Publish, nameof(PublishPrinters));
            if (HasAccessToken())
            {
                _ezeepNetworkBackend.PublishPrinters();
                return;
            }

            _log.Write(L.Skip, $"skipping - {nameof(PublishPrinters)} - no access token");
        }

        private bool HasAccessToken()
        {
            // The stored config is loaded again on every call. A null config, a null token or a
            // token of only whitespace each count as no token.
            return !string.IsNullOrWhiteSpace(_ezeepBackend.LoadData()?.AccessToken);
        }

        private enum L
        {
            Publish,
            Save,
            Skip
        }
    }
}
