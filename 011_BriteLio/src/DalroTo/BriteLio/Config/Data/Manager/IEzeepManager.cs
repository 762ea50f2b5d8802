/*
 * Data manager for EzeepConfig that adds ezeep actions: pairing, publishing the connector and
 * printers, signing in with a config, signing out, going offline or online, and deleting the
 * connector.
 */
#region using

using DalroTo.BriteLio.Transport.Models.Ezeep;

#endregion

namespace DalroTo.BriteLio.Config.Data.Manager
{
    public interface IEzeepManager : IDataManager<EzeepConfig>
    {
        void TriggerPairing();

        void Publish();
        void PublishPrinters();

        EzeepConfig SignIn(EzeepConfig config);

        void SignOut();

        void Offline();
        
        void Online();

        void DeleteConnector();
    }
}
