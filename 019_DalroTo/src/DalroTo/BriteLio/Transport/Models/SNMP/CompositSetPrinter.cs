/*
 * Groups an ID and a name with a Printer and its SNMP printer settings.
 */
namespace DalroTo.BriteLio.Transport.Models.SNMP
{
	using Service;

	public class CompositSetPrinter
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public Printer Printer { get; set; }
		public SnmpPrinterConfig Snmpconfig { get; set; }
	}
}
