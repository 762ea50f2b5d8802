namespace DalroTo.BriteLio.Transport.Models.DiscoverPrinter
{
    /// <summary>
    /// Discover printer filter class
    /// </summary>
    public class DiscoverFilter : ModelBase
    {
        /// <summary>
        /// Index
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Count
        /// </summary>
        public int Count { get; set; } = 20;

        /// <summary>
        /// SortBy
        /// </summary>
        public string SortBy { get; set; } = DiscoverPrinterOrderBy.Name.ToString();

        /// <summary>
        /// Search
        /// </summary>
        public string Search { get; set; }

        /// <summary>
        /// ShowHidden
        /// </summary>
        public bool ShowHidden { get; set; }

        /// <summary>
        /// Ascend
        /// </summary>
        public bool Ascend { get; set; } = true;

        /// <summary>
        /// ForceBroadCast
        /// </summary>
        public bool ForceBroadCast { get; set; }
    }
}
