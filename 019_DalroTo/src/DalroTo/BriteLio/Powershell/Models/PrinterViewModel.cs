/*
 * Plain printer view model with settable properties, except RevisionHash, which only the int?
 * constructor sets.
 */
namespace DalroTo.BriteLio.Powershell.Models
{
    using global::BriteLio.Transport.Models.Printing;

    public class PrinterViewModel
    {
        public PrinterViewModel(int? revisionHash)
        {
            this.RevisionHash = revisionHash;
        }
        
        public PrinterViewModel()
        { }
        
        public int? Id { get; set; }
        /// <summary>
        /// Get-only, so it stays null under the parameterless constructor and cannot change
        /// afterwards.
        /// </summary>
        public int? RevisionHash { get; }
        public string Name { get; set; }
        public string Driver { get; set; }
        public string Computer { get; set; }
        public ushort? TcpPort { get; set; }
        public string UsbPort { get; set; }
        public string Queue { get; set; }
        public BackendType Backend { get; set; }
    }
}
