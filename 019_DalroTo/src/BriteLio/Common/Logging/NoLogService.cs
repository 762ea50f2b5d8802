/*
 * Logging handler that discards everything. Every level method does nothing, and GetHandler hands
 * back the same object, which is reachable through the shared Instance.
 */
using System;

namespace BriteLio.Common.Logging
{
    internal class NoLogService : ILogHandler
    {
        public static readonly ILogService Instance = new NoLogService();
        public ILogHandler GetHandler(Type type) => this;
        public ILogHandler GetHandler<T>(T obj) => this;
        public void Fatal(object log) { }
        public void Error(object log) { }
        public void Warning(object log) { }
        public void Debug(object log) { }
        public void Verbose(object log) { }

        public void Information(object log) { }
    }
}
