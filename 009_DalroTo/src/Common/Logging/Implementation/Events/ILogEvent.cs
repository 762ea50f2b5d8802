/*
 * Declares a log event contract whose only member, Fix, receives an ILogData container.
 */
using DalroTo.Common.Logging.Implementation.Serialization;

namespace DalroTo.Common.Logging.Implementation.Events
{
  public interface ILogEvent
  {
    void Fix(ILogData data);
  }
}
