using System.Collections.Generic;
using System.Linq;

namespace DalroTo.LorriVel.Discovery.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// True when the sequence holds count items or more; it reads no further than that.
        /// </summary>
        public static bool CountIsAtLeast<T>(this IEnumerable<T> source, int count)
        {
            return source.Skip(count - 1).Any();
        }
    }
}
