/*
 * External backend for SnmpGlobalConfig that adds TryRestartDaemon, which takes an
 * SnmpAgentConfig.
 */
using BriteLio.Transport.Models.SNMP;

namespace BriteLio.Config.Data.Backend.SNMP
{
    public interface IExternalSnmpManagerBackend : IExternalDataBackend<SnmpGlobalConfig>
    {
        void TryRestartDaemon(SnmpAgentConfig snmpAgentConfig);
    }
}
