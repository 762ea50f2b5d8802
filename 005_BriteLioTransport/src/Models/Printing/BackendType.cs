namespace BriteLio.Transport.Models.Printing
{
    /// <summary>
    /// Backend types of a printer.
    /// </summary>
    public enum BackendType
    {
        /// <summary>
        /// TCP backend type.
        /// </summary>
        Tcp = 0,

        /// <summary>
        /// LPR backend type.
        /// </summary>
        Lpr = 1,

        /// <summary>
        /// USB backend type.
        /// </summary>
        Usb = 2,
        /// <summary>
        /// A printer queue that CUPS already holds.
        /// </summary>
        Cups = 3,
        Network = Tcp,
        Lpd = Lpr
    }
}
