/*
 * Carries a printer's model, name, location and status text plus a list of warning strings, with
 * no logic.
 */
using System.Collections.Generic;

namespace BriteLio.Transport.Models.Printing
{
    public class PrinterMonitoringResponse : ModelBase
    {
        public string Model    { get; set; }
        public string Name     { get; set; }
        public string Location { get; set; }
        public string Status   { get; set; }
        public List<string> Warning  { get; set; }
    }
}
