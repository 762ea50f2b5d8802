/*
 * Declares Update, which takes a non-generic dictionary, a key object and a source object.
 */
using System.Collections;

namespace DalroTo.Common.Logging.Implementation.Serialization
{
  public interface IFix
  {
    void Update(IDictionary target, object valueKey, object source);
  }
}
