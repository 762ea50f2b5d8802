/*
 * Adds an item only when no element matches a predicate, replaces the matching element, or copies
 * a NameValueCollection into a string dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace DalroTo.BriteLio.Common.Extensions
{
    internal static class ICollectionExtensions
    {
        public static void AddIfNotExisting<T>(this ICollection<T> collection,
                                               T item,
                                               Func<T, bool> criteria)
        {
            if (!collection.Any(criteria))
            {
                collection.Add(item);
            }
        }

        public static void AddOrUpdate<T>(this ICollection<T> collection,
                                          T item,
                                          Func<T, bool> criteria)
        {
            // Wrapping each match in an anonymous object lets SingleOrDefault tell "no match" (a
            // null wrapper) from a matched null value. More than one match throws
            // InvalidOperationException.
            var old = collection.Where(criteria).Select(x => new { Value = x }).SingleOrDefault();
            if (old != null && old.Value != null)
            {
                collection.Remove(old.Value);
            }

            collection.Add(item);
        }

        public static IDictionary<string, string> ToDictionary(this NameValueCollection source,
                                                               StringComparer stringComparer = null)
        {
            stringComparer = stringComparer ?? StringComparer.Ordinal;

            // Enumerating a NameValueCollection yields its keys, and source[s] joins all values of
            // a key with commas. A comparer that merges keys the source keeps apart makes
            // ToDictionary throw on the duplicate.
            return source
                .Cast<string>()
                .Select(s => new {Key = s, Value = source[s]})
                .ToDictionary(p => p.Key, p => p.Value, stringComparer);
        }
    }
}
