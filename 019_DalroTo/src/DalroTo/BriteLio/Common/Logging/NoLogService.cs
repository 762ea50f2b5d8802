using System;

namespace DalroTo.BriteLio.Common.Logging
{
    // The code should not put any logging directly but use one of the existing LogService implementations for all output potentially needed during runtime
    internal class NoLogService : ILogHandler, ILogService
    {
        public static readonly ILogService Instance = new NoLogService();

        public ILogHandler GetHandler(Type type)
        {
            return this;
        }

        public ILogHandler GetHandler<T>(T obj)
        {
            return this;
        }

        public void Write(Enum codepoint, object log)
        {
        }
    }
}
