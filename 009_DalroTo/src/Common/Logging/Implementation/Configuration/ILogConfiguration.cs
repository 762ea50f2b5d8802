/*
 * Exposes one target log and one filter, and accepts further filters and logs through params
 * registration methods.
 */
using DalroTo.Common.Logging.Implementation.Filters;

namespace DalroTo.Common.Logging.Implementation.Configuration
{
  public interface ILogConfiguration
  {
    ILog Target { get; }
    ILogFilter Filter { get; }
    void RegisterFilters(params ILogFilter[] newFilters);
    void RegisterLogs(params ILog[] newLogs);
  }
}
