/*
 * Logger with one method per severity, from Fatal to Verbose, that can also hand out further
 * handlers.
 */
namespace BriteLio.Common.Logging
{
    public interface ILogHandler : ILogService
    {
        void Fatal(object log);
        void Error(object log);
        void Warning(object log);
        void Debug(object log);
        void Verbose(object log);
        void Information(object log);
    }
}
