/*
 * Two flags for the SNMP proxy and its agent; plain data without validation.
 */
namespace BriteLio.Transport.Models.SNMP
{
	public class SnmpProxyConfig
	{
		public bool IsEnabled {get;set;}
		public bool IsAgentEnabled {get;set;}
	}
}
