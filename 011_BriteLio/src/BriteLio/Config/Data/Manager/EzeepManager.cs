/*
 * Manages the ezeep connector configuration on top of DataManagerBase and persists it through the
 * local ezeep backend in SetInternalData. Sign-in, publishing, online or offline state and
 * deletion go through the network backend. Most of these first check for a token in freshly loaded
 * data, and each GetData call reloads and clones the stored config without saving.
 */
using BriteLio.Common.Logging;
using BriteLio.Common.Sections;
using System.Threading.Tasks;
using BriteLio.Transport.Models.Ezeep;
using BriteLio.Config.Data.Backend.ezeep;

namespace BriteLio.Config.Data.Manager
{
    public class EzeepManager : DataManagerBase<EzeepConfig>, IEzeepManager
    {
        private readonly IExternalEzeepBackend _ezeepBackend;
        private readonly INetworkEzeepBackend _ezeepNetworkBackend;
        private readonly ILogHandler _log;

        public EzeepManager(IExternalEzeepBackend ezeepBackend, 
                            INetworkEzeepBackend ezeepNetwork,
                            ILogService log)
        {
            _ezeepBackend = ezeepBackend;
            _ezeepNetworkBackend = ezeepNetwork;
            _log = log.GetHandler(this);
        }

        protected override EzeepConfig GetInternalData()
        {
            return _ezeepBackend.LoadData();
        }

        protected override void SetExternalData(EzeepConfig newData, EzeepConfig oldData)
        {
            
        }

        protected override void SetInternalData(EzeepConfig newData, EzeepConfig oldData)
        {
            // If either side is null, the save is skipped with only a log line.
            if (newData == null || oldData == null)
            {
                _log.Information("skip SetInternalData");
                return;
            }

            // The four service fields are compared as a group, and any difference copies all four
            // onto oldData.
            var unChangedServices = newData.AuthServer.Equals(oldData.AuthServer) &&
                                    newData.ConnServer.Equals(oldData.ConnServer) &&
                                    newData.PrintingServer.Equals(oldData.PrintingServer) &&
                                    newData.ClientId.Equals(oldData.ClientId);

            var serviceChanged = !unChangedServices;
            if (serviceChanged)
            {
                _log.Information("SetInternalData");
                oldData.AuthServer = newData.AuthServer;
                oldData.ConnServer = newData.ConnServer;
                oldData.PrintingServer = newData.PrintingServer;
                oldData.ClientId = newData.ClientId;
                _log.Information("SetInternalData");
            }

            // Two nulls count as unchanged. For example, an old connector id "a" and a new null
            // make both branches false, so the null is copied over.
            var unchangedId = newData.ConnectorId == null && oldData.ConnectorId == null ||
                              newData.ConnectorId?.Equals(oldData.ConnectorId) == true;
            var unchangedTk = newData.RefreshToken       == null && oldData.RefreshToken == null ||
                              newData.RefreshToken?.Equals(oldData?.RefreshToken) == true;

            var dataUnchanged = unchangedId && unchangedTk;
            var dataChanged = !dataUnchanged;
            if (dataChanged)
            {
                _log.Information("SetInternalData");
                oldData.ConnectorId = newData.ConnectorId;
                oldData.RefreshToken = newData.RefreshToken;
            }

            // What gets written is oldData patched with just these six fields, so other edits to
            // newData are not persisted here.
            if (serviceChanged || dataChanged)
                _ezeepBackend.SaveData(oldData);
        }

        /// <summary>
        /// The token is polled first, then publishing replaces the argument and printers are
        /// published. The returned config comes from the backend, not from the caller.
        /// </summary>
        public async Task<EzeepConfig> SignIn(EzeepConfig config, CancellationToken ct)
        {
            await _ezeepNetworkBackend.PollToken(config, ct);
            config = await _ezeepNetworkBackend.Publish(ct);
            await _ezeepNetworkBackend.PublishPrinters();

            return config;
        }

        public async Task DeleteConnector()
        {
            // Delete is called only when the stored config holds a non-blank access token.
            var hasAccessToken = !String.IsNullOrWhiteSpace(GetData().AccessToken);
            if (hasAccessToken)
                await _ezeepNetworkBackend.Delete();
        }

        public async Task SignOut()
        {
            // A new pairing code is requested straight after signing out.
            await _ezeepNetworkBackend.SignOut();
            await _ezeepNetworkBackend.GetPairingCode();
        }

        public async Task Offline()
        {
            // Online and Offline both need a non-blank stored refresh token; without one they only
            // log.
            var hasRefreshToken = HasRefreshToken(GetData());
            if (hasRefreshToken)
            {
                await _ezeepNetworkBackend.Offline();
                return;
            }
            _log.Information("skipping - Offline - no access token");
        }

        public async Task Online()
        {
            var hasRefreshToken = HasRefreshToken(GetData());
            if (hasRefreshToken)
            {
                await _ezeepNetworkBackend.Online();
                return;
            }
            _log.Information("skipping - Online - no access token");
        }

        public async Task TriggerPairing()
        {
            await _ezeepNetworkBackend.GetPairingCode();
        }

        public async Task<EzeepConfig> Publish(CancellationToken ct)
        {
            _log.Information("Publish");
            var config = GetData();
            var hasRefreshToken = HasRefreshToken(config);
            // Without a refresh token, the locally loaded config is returned unpublished.
            if (hasRefreshToken)
                return await _ezeepNetworkBackend.Publish(ct);

            _log.Information("skipping - Publish - no access token");
            return config;
        }

        public async Task PublishPrinters()
        {
            using var _ = new LogSection(_log, "PublishPrinters");
            _log.Information("skipping - PublishPrinters - no access token");
            var config = GetData();
            var hasRefreshToken = HasRefreshToken(config);
            if (!hasRefreshToken)
                return;

            await _ezeepNetworkBackend.PublishPrinters();
        }

        private bool HasRefreshToken(EzeepConfig? config)
        {
            // A null config counts as having no refresh token.
            return !string.IsNullOrWhiteSpace(config?.RefreshToken);
        }
    }
}
