/*
 * Declares the single logging entry point: Write takes one ILogEvent.
 */
using DalroTo.Common.Logging.Implementation.Events;


namespace DalroTo.Common.Logging
{
  public interface ILog
  {
    void Write(ILogEvent logEvent);
  }
}
