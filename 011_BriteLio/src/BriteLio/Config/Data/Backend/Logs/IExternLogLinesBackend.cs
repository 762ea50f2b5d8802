using BriteLio.Transport.Models.Maintenance;

namespace BriteLio.Config.Data.Backend.Logs
{
    /// <summary>
    /// Adds tail reading of log files and the journal on top of a plain LoadData.
    /// </summary>
    public interface IExternLogLinesBackend : IExternalDataBackend<LogLines>
    {
        /// <summary>
        /// Reads lines from the end of files.
        /// </summary>
        /// Caller can specify how many lines to read in case of log files reading.
        /// If the caller wants to read the last lines of journalctl, the caller has to pass a value other then zero here.
        LogLines LoadTail(int lineCount);
    }
}
