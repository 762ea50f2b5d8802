/*
 * Pairs an id and a name with a printer and its SNMP settings, with no validation or behavior.
 */
using DalroTo.BriteLio.Transport.Models.Service;

namespace DalroTo.BriteLio.Transport.Models.SNMP
{
    public class CompositSetPrinter
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Printer Printer { get; set; }
        public SnmpPrinterConfig Snmpconfig { get; set; }
    }
}
