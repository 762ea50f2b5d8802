/*
 * Hands out log handlers keyed by a type or by an object's type.
 */
using System;

namespace BriteLio.Common.Logging
{
    public interface ILogService
    {
        ILogHandler GetHandler(Type type);
        ILogHandler GetHandler<T>(T obj);
    }
}
