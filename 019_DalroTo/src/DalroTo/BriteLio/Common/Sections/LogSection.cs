/*
 * Logs an Enter entry with the method name when created and an Exit entry when disposed, so a
 * using block brackets a method's run in the log.
 */
using System;
using DalroTo.BriteLio.Common.Logging;

namespace DalroTo.BriteLio.Common.Sections
{
    internal class LogSection : IDisposable
    {
        private enum Method
        {
            Enter,
            Exit
        }

        private readonly ILogHandler _logHandler;
        private readonly string _methodName;

        public LogSection(ILogHandler logHandler, string methodName)
        {
            _logHandler = logHandler;
            _methodName = methodName;
            _logHandler.Write(Method.Enter, _methodName);
        }

        public void Dispose()
        {
            _logHandler.Write(Method.Exit, _methodName);
        }
    }
}
