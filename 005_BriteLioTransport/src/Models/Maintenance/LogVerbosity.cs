namespace BriteLio.Transport.Models.Maintenance
{
    /// <summary>
    /// Enum for verbosity
    /// </summary>
    public enum LogVerbosity
    {
        /// <summary>
        /// Quiet
        /// </summary>
        Quiet = 0,

        /// <summary>
        /// Error only
        /// </summary>
        Error = 1,

        /// <summary>
        /// Error and PrintJob
        /// </summary>
        Info = 2,

        /// <summary>
        /// All
        /// </summary>
        All = 3,

        ErrorAndPrintJob = Info,

        ErrorOnly = Error,

        Default = Info,
        Debug = All
    }
}
