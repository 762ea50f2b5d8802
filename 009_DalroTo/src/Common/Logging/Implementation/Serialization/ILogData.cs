/*
 * Declares an enumerable data container with keyed Get and Set and an unkeyed Add.
 */
using System.Collections;

namespace DalroTo.Common.Logging.Implementation.Serialization
{
  public interface ILogData : IEnumerable
  {
    object Get(object key);
    void Set(object key, object value);
    void Add(object value);
  }
}
