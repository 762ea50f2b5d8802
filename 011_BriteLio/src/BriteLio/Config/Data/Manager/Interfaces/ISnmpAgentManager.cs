/*
 * SNMP agent config manager that can also try to restart the agent daemon.
 */
using BriteLio.Transport.Models.SNMP;

namespace BriteLio.Config.Data.Manager.Interfaces
{
    public interface ISnmpAgentManager : IDataManager<SnmpAgentConfig>
    {
        void TryRestartDaemon();
    }
}
