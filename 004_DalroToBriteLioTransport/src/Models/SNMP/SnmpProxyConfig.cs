/*
 * Two switches for the SNMP proxy and agent, without validation.
 */
namespace DalroTo.BriteLio.Transport.Models.SNMP
{
    public class SnmpProxyConfig
    {
        public bool IsEnabled { get; set; }
        public bool IsAgentEnabled { get; set; }
    }
}
