/*
 * Network operations for ezeep: getting a pairing code, polling for a token into an EzeepConfig,
 * publishing the connector and its printers, signing out, deleting, and switching offline or
 * online.
 */
#region using

using DalroTo.BriteLio.Transport.Models;
using DalroTo.BriteLio.Transport.Models.Ezeep;

#endregion

namespace DalroTo.BriteLio.Config.Data.Backend.ezeep
{
    public interface INetworkEzeepBackend
    {
        void GetPairingCode();

        EzeepConfig PollToken(EzeepConfig config);

        EzeepConfig Publish();
        void PublishPrinters();

        void SignOut();

        void Delete();
        void Offline();
        void Online();
    }
}
