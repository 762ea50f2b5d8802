/*
 * Printer status reply with model, name, location, status text and a list of warnings that stays
 * null until set.
 */
using System.Collections.Generic;

namespace DalroTo.BriteLio.Transport.Models.Service
{
    public class PrinterMonitoringResponse : ModelBase
    {
        public string Model { get; set; }
        public string Name { get; set; }
        public string Location { get; set; }
        public string Status { get; set; }
        public List<string> Warning { get; set; }
    }
}
