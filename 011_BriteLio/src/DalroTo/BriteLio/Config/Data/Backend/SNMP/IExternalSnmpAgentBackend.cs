/*
 * External backend for SNMP agent configuration that can also try to restart the daemon with a
 * given configuration.
 */
#region using

using DalroTo.BriteLio.Transport.Models.SNMP;

#endregion

namespace DalroTo.BriteLio.Config.Data.Backend.SNMP
{
    public interface IExternalSnmpAgentBackend : IExternDataBackend<SnmpAgentConfig>
    {
        void TryRestartDaemon(SnmpAgentConfig config);
    }
}
