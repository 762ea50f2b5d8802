/*
 * Prints entries to the console as name.codepoint: log, but the handlers it hands out queue
 * entries in memory.
 */
using System;

namespace DalroTo.BriteLio.Common.Logging
{
    internal class ConsoleLogService : ILogHandler, ILogService
    {
        public static readonly ConsoleLogService Instance = new ConsoleLogService();
        public readonly string LoggerName;

        public ConsoleLogService(string name = "C")
        {
            LoggerName = name;
        }

        public ILogHandler GetHandler(Type type)
        {
            // Each call creates a separate QueueLogService with its own queue, named by the type's
            // full name, or null for a null type.
            return new QueueLogService(type?.FullName);
        }

        public ILogHandler GetHandler<T>(T obj)
        {
            return GetHandler(typeof(T));
        }

        public void Write(Enum codepoint, object log)
        {
            Console.WriteLine(string.Format("{0}.{1}: {2}", LoggerName, codepoint, log));
        }
    }
}
