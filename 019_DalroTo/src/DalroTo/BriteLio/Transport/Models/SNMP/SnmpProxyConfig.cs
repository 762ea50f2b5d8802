/*
 * Two flags: whether the proxy is enabled and whether its agent is enabled.
 */
namespace DalroTo.BriteLio.Transport.Models.SNMP
{
	public class SnmpProxyConfig
	{
		public bool IsEnabled { get; set; }
		public bool IsAgentEnabled { get; set; }
	}
}
