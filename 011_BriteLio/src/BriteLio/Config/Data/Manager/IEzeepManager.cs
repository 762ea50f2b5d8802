/*
 * Manager for the connector config. It adds pairing, publishing the connector and its printers,
 * sign-in with a config, sign-out, offline and online switching, and deleting the connector.
 */
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.Ezeep;
using System.Threading;
using System.Threading.Tasks;

namespace BriteLio.Config.Data.Manager
{
    public interface IEzeepManager : IDataManager<EzeepConfig>
    {
        Task TriggerPairing();

        Task<EzeepConfig> Publish(CancellationToken ct);

        Task PublishPrinters();

        Task<EzeepConfig> SignIn(EzeepConfig config, CancellationToken ct);
        Task SignOut();
        Task Offline();
        Task Online();
        
        Task DeleteConnector();
    }
}
