/*
 * Gives callers one logger type that wraps any ILog, names its events and nests sections. Every
 * factory ends in Create(ILog, string), which wraps the log in a SectionLog. That wrapper writes
 * an Enter event as soon as it is built and an Exit event when this logger is disposed. The Write
 * overloads build event chains: a NamedLogEvent outside, optionally around a MessageLogEvent or a
 * lazily evaluated MessageFactoryLogEvent. Section creates a child that writes through this
 * logger, so the child's event names get this logger's section name in front.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Security.Policy;
using System.Threading;
using DalroTo.Common.Logging.Implementation.Configuration;
using DalroTo.Common.Logging.Implementation.Events;
using DalroTo.Common.Logging.Implementation.Filters;
using DalroTo.Common.Logging.Implementation.Logs;
using DalroTo.Common.Logging.Implementation.Serialization;

namespace DalroTo.Common.Logging
{
    public class ConvenientLogger : ILogDisposable
    {
        /// <summary>
        /// A SectionLog when built through the public factories; disposing it writes the Exit
        /// event.
        /// </summary>
        readonly ILogDisposable _log;

        /// <summary>
        /// Nonzero once disposal has started.
        /// </summary>
        int _dispose;

        public static ConvenientLogger CreateQuiet()
        {
            return Create(QuietLog.Instance);
        }

        public static ConvenientLogger CreateRegular()
        {
            return Create(new ConfiguredLog(LogConfiguration.Regular));
        }
        /// <summary>
        /// The section name is the full name of the type argument TOwner as inferred at the call
        /// site, not the runtime type of forOwner.
        /// </summary>
        public static ConvenientLogger CreateFor<TOwner>(TOwner forOwner)
        {
            return Create(new ConfiguredLog(LogConfiguration.Regular), typeof (TOwner));
        }
        public static ConvenientLogger Create(Type forType)
        {
            return Create(new ConfiguredLog(LogConfiguration.Regular), forType);
        }
        public static ConvenientLogger Create(string forName)
        {
            return Create(new ConfiguredLog(LogConfiguration.Regular), forName);
        }
        /// <summary>
        /// No section name, so SectionLog adds no prefix and the Enter and Exit events carry only
        /// those words as their names.
        /// </summary>
        public static ConvenientLogger Create(ILog log)
        {
            return Create(log, (string) null);
        }
        public static ConvenientLogger CreateFor<TOwner>(ILog log, TOwner forOwner)
        {
            return Create(log, typeof (TOwner));
        }
        /// <summary>
        /// A null type gives a null name, which means an unnamed section.
        /// </summary>
        public static ConvenientLogger Create(ILog log, Type forType)
        {
            return Create(log, forType == null ? null : forType.FullName);
        }
        public static ConvenientLogger Create(ILog log, string forName)
        {
            return new ConvenientLogger(log, forName);
        }

        /// <summary>
        /// A null log is passed on as null so the other constructor throws ArgumentNullException;
        /// otherwise building the SectionLog already writes its Enter event.
        /// </summary>
        protected ConvenientLogger(ILog log, string name) : this(log == null ? null : new SectionLog(log, name))
        {
        }
        protected ConvenientLogger(ILogDisposable log)
        {
            if (log == null)
                throw new ArgumentNullException("log");

            _log = log;
        }

        public ConvenientLogger Section(Type type)
        {
            return Section(type == null ? null : type.FullName);
        }
        public ConvenientLogger Section<T>(T owner)
        {
            return Section(typeof (T));
        }
        /// <summary>
        /// The child wraps this logger, so its events also pass through this logger's SectionLog: a
        /// child "B" under "A" writes "B.Enter", which becomes "A.B.Enter". Disposing this logger
        /// does not dispose its children.
        /// </summary>
        public virtual ConvenientLogger Section(string name)
        {
            return Create(this, name);
        }
        public void Write(string what)
        {
            Write(new NamedLogEvent(what, null));
        }
        public void Write(string what, object data)
        {
            Write(new NamedLogEvent(what, new MessageLogEvent(data, null)));
        }
        /// <summary>
        /// The factory runs only when the event is fixed, for example when QueueLog captures it or
        /// TextLog serializes it, and at most once per event.
        /// </summary>
        public void Write(string what, Func<object> dataFactory)
        {
            Write(new NamedLogEvent(what, new MessageFactoryLogEvent(dataFactory, null)));
        }
        public virtual void Write(ILogEvent logEvent)
        {
            _log.Write(logEvent);
        }
        public void Debug(string callingType, string method, string message)
        {
            Write("Debug", callingType, method, message);
        }
        public void Error(string callingType, string method, string message)
        {
            Write("Error", callingType, method, message);
        }
        public void FatalError(string callingType, string method, string message)
        {
            Write("FatalError", callingType, method, message);
        }
        public void Info(string callingType, string method, string message)
        {
            Write("Info", callingType, method, message);
        }
        public void Trace(string callingType, string method, string message)
        {
            Write("Trace", callingType, method, message);
        }
        public void Warning(string callingType, string method, string message)
        {
            Write("Warning", callingType, method, message);
        }
        /// <summary>
        /// The event name is callingType.method.level: Error("Svc", "Run", "x") writes the name
        /// "Svc.Run.Error" with the message "x".
        /// </summary>
        public void Write(string level, string callingType, string method, object message)
        {
            Write(string.Format("{1}.{2}.{0}", level, callingType, method), message);
        }

        /// <summary>
        /// With disposing false nothing happens. Only the first call with disposing true disposes
        /// _log, and the Interlocked increment keeps that true when calls race on several threads.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            if (1 != Interlocked.Increment(ref _dispose))
                return;

            _log.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }

}
