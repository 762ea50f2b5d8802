/*
 * Sets a dictionary entry whether or not its key exists: a new key is added, and an existing key's
 * value is overwritten.
 */
using System.Collections.Generic;

namespace BriteLio.Common.Extensions
{
    public static class DictionaryExtensions
    {
        public static void AddOrUpdate<TKey, TVal>(this Dictionary<TKey, TVal> dict, TKey key, TVal val)
        {
            if (!dict.ContainsKey(key))
            {
                dict.Add(key, val);
                return;
            }

            dict[key] = val;
        }
    }
}
