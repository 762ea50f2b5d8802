/*
 * Strato config backend that can also restart with a config and write a configuration file from
 * it.
 */
using BriteLio.Transport.Models.Strato;

namespace BriteLio.Config.Data.Backend.Strato
{
    public interface IExternStratoBackend : IExternalDataBackend<StratoConfig>
    {
        void Restart(StratoConfig config);
        void WriteStratodeskConf(StratoConfig config);
    }
}
