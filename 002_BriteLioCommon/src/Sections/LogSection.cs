/*
 * Writes a debug entry with the method name when constructed and another when disposed. Wrapping a
 * block in a using statement therefore logs its entry and its exit.
 */
using System;
using BriteLio.Common.Logging;

namespace BriteLio.Common.Sections
{
    public class LogSection : IDisposable
    {
        private readonly ILogHandler _logHandler;
        private readonly string _methodName;

        public LogSection(ILogHandler logHandler, string methodName)
        {
            this._logHandler = logHandler;
            this._methodName = methodName;
            this._logHandler.Debug(new { Method.Enter, this._methodName });
        }

        public void Dispose() => this._logHandler.Debug(new { Method.Exit, this._methodName });

        private enum Method
        {
            Enter,
            Exit
        }
    }
}
