using BriteLio.Transport.Models.Printing;

namespace BriteLio.Transport.Models.SNMP
{
    /// <summary>
    /// Class to synchronising printer and snmpconfig asynchron from client
    /// </summary>
    public class CompositSetPrinter
    {
        /// <summary>
        /// Id of printer valid
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Printer name valid
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Whole printer object exept printer id and printer name to avoid duplicate
        /// </summary>
        public Printer Printer { get; set; }

        /// <summary>
        /// Additional snmp config to save in settings file
        /// </summary>
        public SnmpPrinterConfig Snmpconfig { get; set; }
    }
}
