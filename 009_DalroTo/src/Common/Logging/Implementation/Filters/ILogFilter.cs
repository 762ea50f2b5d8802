/*
 * Declares one filter step, which receives the target log, the next filter and the event.
 */
using DalroTo.Common.Logging.Implementation.Events;

namespace DalroTo.Common.Logging.Implementation.Filters
{
  public interface ILogFilter
  {
    void Write(ILog targetLog, ILogFilter nextfilter, ILogEvent logEvent);
  }
}
