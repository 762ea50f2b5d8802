/*
 * Extends ILog with Dump, which returns a sequence of log events.
 */
using System.Collections.Generic;
using DalroTo.Common.Logging.Implementation.Events;

namespace DalroTo.Common.Logging.Implementation.Logs
{
  public interface ILogDump : ILog
  {
    IEnumerable<ILogEvent> Dump();
  }
}
