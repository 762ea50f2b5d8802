/*
 * Pairs a printer and its SNMP settings with an id and name; plain data without the validation
 * base.
 */
namespace BriteLio.Transport.Models.SNMP
{
	using Printing;

	public class CompositSetPrinter
	{
		public int           Id            { get; set; }
		public string        Name          { get; set; }
		public Printer       Printer       { get; set; }
		public SnmpPrinterConfig Snmpconfig    { get; set; }
	}
}
