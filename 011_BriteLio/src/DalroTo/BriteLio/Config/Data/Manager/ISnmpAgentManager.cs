/*
 * Data manager for SNMP agent configuration that can try to restart the daemon; unlike the backend
 * call, it takes no configuration argument.
 */
#region using

using DalroTo.BriteLio.Transport.Models.SNMP;

#endregion

namespace DalroTo.BriteLio.Config.Data.Manager
{
    public interface ISnmpAgentManager : IDataManager<SnmpAgentConfig>
    {
        void TryRestartDaemon();
    }
}
