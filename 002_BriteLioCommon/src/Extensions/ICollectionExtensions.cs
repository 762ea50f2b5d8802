/*
 * Adds small helpers to collections. They add an item only when no element matches, replace a
 * matching element, and turn a NameValueCollection into a string dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace BriteLio.Common.Extensions
{
    public static class ICollectionExtensions
    {
        public static void AddIfNotExisting<T>(this ICollection<T> collection, T item, Func<T, bool> criteria)
        {
            if (!collection.Any(criteria))
                collection.Add(item);
        }

        public static void AddOrUpdate<T>(this ICollection<T> collection, T item, Func<T, bool> criteria)
        {
            // Wrapping each match in an object tells "no match" apart from a matching null
            // element. SingleOrDefault throws if more than one element matches.
            var existing = collection.Where(criteria).Select(x => new { Value = x }).SingleOrDefault();

            if (existing != null && existing.Value != null)
                collection.Remove(existing.Value);

            // The item is always added, whether or not something was removed.
            collection.Add(item);
        }

        public static IDictionary<string, string> ToDictionary(this NameValueCollection source, StringComparer stringComparer = null)
        {
            stringComparer = stringComparer ?? StringComparer.Ordinal;
            // Casting the collection enumerates its keys, and source[s] gives that key's values
            // joined by commas.
            return source.Cast<string>().Select(s => new { Key = s, Value = source[s] }).ToDictionary(p => p.Key, p => p.Value, stringComparer);
        }
    }
}
