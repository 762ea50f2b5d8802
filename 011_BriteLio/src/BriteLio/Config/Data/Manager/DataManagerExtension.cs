/*
 * Tries to restore the ezeep connection from the stored configuration, and does nothing unless
 * both the refresh token and the connector id are non-blank. Every exception is swallowed, so a
 * failed attempt is left for a later call.
 */
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.Ezeep;
using BriteLio.Transport.Models.Service;

namespace BriteLio.Config.Data.Manager
{
    public static class DataManagerExtension
    {
        public static async Task TryReconnect(this IEzeepManager ezeepManager, IServiceDataManager serviceDataManager)
        {
            EzeepConfig ? ezeepConfig;
            try
            {
                ezeepConfig = ezeepManager.GetData();

                var stateMarkerIdEmpty = string.IsNullOrWhiteSpace(ezeepConfig?.RefreshToken);
                var connectorIdEmpty = string.IsNullOrWhiteSpace(ezeepConfig?.ConnectorId);
                if (ezeepConfig == null || stateMarkerIdEmpty || connectorIdEmpty)
                    return;
            
                // A non-blank Tpuid leads to Online and a return; a blank one leads to the publish
                // below.
                var tpuidNotEmpty = string.IsNullOrWhiteSpace(ezeepConfig.Tpuid);
                if (!tpuidNotEmpty)
                {
                    await ezeepManager.Online();
                    return;
                }

                // The publish is cancelled if it runs longer than 1025 seconds.
                var cts = new CancellationTokenSource(TimeSpan.FromSeconds(1025));
                var publishedEzeepConfig = await ezeepManager.Publish(cts.Token);
                
                // Only a published config with a non-blank Tpuid is stored; otherwise nothing
                // changes.
                var isTpuidCreated = string.IsNullOrWhiteSpace(publishedEzeepConfig.Tpuid);
                if (isTpuidCreated)
                    return;
            
                // Runs through the service manager's Action, so the config is persisted when that
                // action is disposed.
                serviceDataManager.Action(a=> {
                    a.Data.EzeepConfig = publishedEzeepConfig;
                });
            }
            catch (Exception)
            {
                // ignore, retry later.
            }
        }
    }
}
