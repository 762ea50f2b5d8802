/*
 * Declares a contract that turns any object into a string through Serialize.
 */
namespace DalroTo.Common.Logging.Implementation.Serialization
{
  public interface IStr
  {
    string Serialize(object value);
  }
}
