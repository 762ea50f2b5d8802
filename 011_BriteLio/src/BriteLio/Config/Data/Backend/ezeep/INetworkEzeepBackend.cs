/*
 * Network calls for the connector. They request a pairing code, poll with a config to get a token,
 * publish the connector and its printers, sign out, delete, and switch offline or online.
 */
using BriteLio.Transport.Models.Ezeep;
using System.Threading.Tasks;
using System.Threading;

namespace BriteLio.Config.Data.Backend.ezeep
{
    public interface INetworkEzeepBackend
    {
        Task GetPairingCode();
        Task<EzeepConfig> PollToken(EzeepConfig config, CancellationToken ct);
        Task<EzeepConfig> Publish(CancellationToken ct);
        Task PublishPrinters();
        Task SignOut();
        Task Delete();
        Task Offline();
        Task Online();
    }
}
