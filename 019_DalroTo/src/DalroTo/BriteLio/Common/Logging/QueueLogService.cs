/*
 * Collects log entries in an in-memory queue; handlers made from it share that queue and differ
 * only in the logger name stamped on each entry.
 */
using System;
using System.Collections.Generic;

namespace DalroTo.BriteLio.Common.Logging
{
    internal class QueueLogService : ILogHandler, ILogService
    {
        public readonly string LoggerName;
        public readonly Queue<LogEntry> Queue;

        public QueueLogService(string name = "root", Queue<LogEntry> queue = null)
        {
            Queue = queue ?? new Queue<LogEntry>();
            LoggerName = name;
        }

        public ILogHandler GetHandler(Type type)
        {
            // Passes the same queue on, so entries from every child handler land in one queue in
            // write order.
            return new QueueLogService(type?.FullName, Queue);
        }

        public ILogHandler GetHandler<T>(T obj)
        {
            return GetHandler(typeof(T));
        }

        public void Write(Enum codepoint, object log)
        {
            // Any exception from building or enqueueing the entry is swallowed, so logging does
            // not throw to the caller.
            try { Queue.Enqueue(new LogEntry { LoggerName = LoggerName, CodePoint = codepoint, Data = log }); } catch { }
        }

        public class LogEntry
        {
            /// <summary>
            /// Set when the entry is created, in local time.
            /// </summary>
            public DateTime Time = DateTime.Now;
            public string LoggerName;
            public Enum CodePoint;
            public object Data;

            public override string ToString()
            {
                return $"{Time} {LoggerName}.{CodePoint}: {Data}";
            }
        }
    }
}
