/*
 * Per-printer SNMP settings; it adds nothing to BaseManagerSnmpConfig and gives the printer level
 * its own type.
 */
namespace DalroTo.BriteLio.Transport.Models.SNMP
{
	public class SnmpPrinterConfig : BaseManagerSnmpConfig
	{
	}
}
