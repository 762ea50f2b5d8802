/*
 * SNMP agent config backend that can also try to restart the agent daemon with a given config.
 */
using BriteLio.Transport.Models.SNMP;

namespace BriteLio.Config.Data.Backend.SNMP
{
    public interface IExternalSnmpAgentBackend : IExternalDataBackend<SnmpAgentConfig>
    {
        void TryRestartDaemon(SnmpAgentConfig config);
    }
}
