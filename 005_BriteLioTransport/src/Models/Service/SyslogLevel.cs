namespace BriteLio.Transport.Models.Service {
    /// <summary>
    /// Syslog level is a non-conventional subset of POSIX standards to select Syslog print via “-- print-syslog” option to be printed over Syslog (according RFC 5424).
    /// </summary>
    public enum SyslogLevel {
        /// <summary>
        /// normal but significant condition
        /// </summary>
        notice,
        /// <summary>
        /// error conditions
        /// </summary>
        error,
        /// <summary>
        /// debug messages
        /// </summary>
        debug,
        /// <summary>
        /// informational messages
        /// </summary>
        info,
        Notice = notice,
        Debug = debug,
        Info = info,
        LOG_NOTICE = notice,
        LOG_DEBUG = debug,
        LOG_INFO = info
    }
}
