/*
 * Adapts a Serilog Logger to ILogHandler and ILogService. GetHandler creates a new instance
 * labelled with a type name, and each log method writes "[Type] message". Every method except
 * Fatal first checks whether its level is enabled.
 */
using BriteLio.Common.Logging;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System;

namespace BriteLio.Common.Logging
{
    internal partial class SerilogService : ILogHandler, ILogService
    {
        private readonly Logger _log;
        private readonly string _type;

        public ILogHandler  GetHandler(Type type)
        {
            // A null type passes a null name instead of throwing.
            return new SerilogService(type?.Name);
        }

        public ILogHandler GetHandler<T>(T obj)
        {
            // Uses the compile-time type T, not obj's runtime type, so a subclass passed as its
            // base type is labelled with the base name.
            return GetHandler(typeof(T));
        }

        public void Fatal(object log)
        {
            // Fatal has no IsEnabled check and always goes to Serilog, which applies its own level
            // filter.
            _log.Fatal("[{Type}] {Log}", _type, log);
        }

        public void Error(object log)
        {
            if (_log.IsEnabled(LogEventLevel.Error))
            {
                _log.Error("[{Type}] {Log}", _type, log);
            }
        }

        public void Warning(object log)
        {
            if (_log.IsEnabled(LogEventLevel.Warning))
            {
                _log.Warning("[{Type}] {Log}", _type, log);
            }
        }

        public void Debug(object log)
        {
            if (_log.IsEnabled(LogEventLevel.Debug))
            {
                _log.Debug("[{Type}] {Log}", _type, log);
            }
        }

        public void Verbose(object log)
        {
            if (_log.IsEnabled(LogEventLevel.Verbose))
            {
                _log.Verbose("[{Type}] {Log}", _type, log);
            }
        }

        public void Information(object log)
        {
            if (_log.IsEnabled(LogEventLevel.Information))
            {
                _log.Information("[{Type}] {Log}", _type, log);
            }
        }
    }
}
