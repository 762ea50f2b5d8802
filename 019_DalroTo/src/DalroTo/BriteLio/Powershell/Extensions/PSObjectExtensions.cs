/*
 * Unwraps PowerShell PSObject values to their immediate base objects, keeping either those of type
 * T or those not of type T.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;

namespace DalroTo.BriteLio.Powershell.Extensions
{
    public static class PSObjectExtensions
    {
        public static T Convert<T>(this PSObject instance)
        {
            // A null instance, or one whose base object is not T, yields default(T).
            return new[] { instance }.Filter<T>().FirstOrDefault();
        }

        public static IEnumerable<T> Filter<T>(this IEnumerable<PSObject> objects)
        {
            // A null sequence gives an empty one. Null items and base objects of other types are
            // skipped.
            return objects?
                        .Where(obj => obj != null)
                        .Where(obj => obj.ImmediateBaseObject is T)
                        .Select(obj => (T)obj.ImmediateBaseObject)
                    ?? Enumerable.Empty<T>();
        }
        public static IEnumerable FilterNegative<T>(this IEnumerable<PSObject> objects)
        {
            return objects?.Where(obj => obj != null)
                .Where(obj => !(obj.ImmediateBaseObject is T))
                .Select(obj => obj.ImmediateBaseObject)
                   ?? Enumerable.Empty<object>();
        }
    }
}
