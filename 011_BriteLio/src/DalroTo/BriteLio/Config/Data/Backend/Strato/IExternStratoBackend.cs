/*
 * External backend for StratoConfig data that can also restart with a given configuration and
 * write that configuration through WriteStratodeskConf.
 */
#region using

using DalroTo.BriteLio.Transport.Models.Strato;

#endregion

namespace DalroTo.BriteLio.Config.Data.Backend.Strato
{
    public interface IExternStratoBackend : IExternDataBackend<StratoConfig>
    {
        void Restart(StratoConfig config);

        void WriteStratodeskConf(StratoConfig config);
    }
}
