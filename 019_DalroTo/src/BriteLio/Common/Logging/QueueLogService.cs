/*
 * Collects log entries in memory instead of writing them out. Handlers made by GetHandler share
 * their parent's queue but take the type's name as logger name, so one queue gathers entries from
 * every derived logger. All level methods go through Write. Write stamps the logger name, records
 * no level and swallows any exception from enqueueing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace BriteLio.Common.Logging
{
    /// <summary>
    /// Implementation of ILogService that simply enqueues the logs
    /// </summary>
    internal class QueueLogService : ILogHandler
    {
        public readonly string LoggerName;
        public readonly Queue<LogEntry> Queue;

        public QueueLogService(string name = "root", Queue<LogEntry> queue = null)
        {
            this.Queue = queue ?? new Queue<LogEntry>();
            this.LoggerName = name;
        }

        public class LogEntry
        {
            /// <summary>
            /// Time is the local time at which the entry object is created.
            /// </summary>
            public DateTime Time = DateTime.Now;
            public string LoggerName;
            public Enum CodePoint;
            public object Data;

            public override string ToString() => $"{this.Time} {this.LoggerName}.{this.CodePoint}: {this.Data}";
        }


        public ILogHandler GetHandler(Type type) => new QueueLogService(type?.Name, this.Queue);
        /// <summary>
        /// Uses the static type T rather than the runtime type of obj, so obj may be null.
        /// </summary>
        public ILogHandler GetHandler<T>(T obj) => this.GetHandler(typeof(T));

        public void Write(object log)
        {
            try
            {
                this.Queue.Enqueue(new LogEntry { LoggerName = this.LoggerName, Data = log });
            }
            catch { }
        }

        public void Fatal(object log) => Write(log);

        public void Error(object log) => Write(log);
        public void Warning(object log) => Write(log);
        public void Debug(object log) => Write(log);

        public void Verbose(object log) => Write(log);

        public void Information(object log) => Write(log);
    }
}
