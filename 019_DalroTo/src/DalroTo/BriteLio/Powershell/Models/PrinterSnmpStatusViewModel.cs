/*
 * Plain view model of five string properties, all null until set.
 */
namespace DalroTo.BriteLio.Powershell.Models
{
    public class PrinterSnmpStatusViewModel
    {
        public string Model { get; set; }
        public string Name { get; set; }
        public string Location { get; set; }
        public string Status { get; set; }
        public string Warning { get; set; }
    }
}
