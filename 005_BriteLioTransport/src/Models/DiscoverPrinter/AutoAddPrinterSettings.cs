namespace BriteLio.Transport.Models.DiscoverPrinter
{
    public class AutoAddPrinterSettings : ModelBase
    {
        /// <summary>
        /// If auto add printers is active.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Last id of TPUID
        /// </summary>
        public int LastID { get; set; }
    }
}
