/*
 * Helpers over sequences that pick positions, replace matches, keep the tail, and drop items whose
 * key was already seen. Most are lazy and do their work only when the result is enumerated;
 * TakeLast, ToArrayOptimized and the array form of Join run at once. UnionBy and OuterRightJoin
 * build a key the same way: the results of all selectors are joined with '_' and the joined
 * strings are compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BriteLio.Common.Extensions
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<int> IndicesWhere<TSource>(this IEnumerable<TSource> source,
                                                             Func<TSource, bool> predicate)
        {
            // Because this is an iterator, these null substitutions only happen once the result is
            // first enumerated; a null source yields no indices.
            if (source == null)
            {
                source = Enumerable.Empty<TSource> ();
            }

            // A null predicate matches every item, so the result is 0 up to the item count minus
            // one.
            if (predicate == null)
            {
                predicate = s => true;
            }

            var enumerator = source.GetEnumerator();

            var index = 0;
            while (enumerator.MoveNext())
            {
                if (predicate(enumerator.Current))
                {
                    yield return index;
                }

                // index counts every item, matched or not, so each value yielded is a position in
                // source: for {a, b, a} and s == "a" it yields 0 and 2.
                index++;
            }
        }

        /// <summary>
        /// Lazy; items for which condition is false pass through unchanged, and replaceAction is
        /// called only for the items that match.
        /// </summary>
        public static IEnumerable<T> Replace<T>(this IEnumerable<T> items,
                                                System.Predicate<T> condition,
                                                System.Func<T, T> replaceAction) 
            => items.Select(item => condition(item) ? replaceAction(item) : item);

        /// <summary>
        /// Reads the whole source at once and keeps at most count items, dropping the oldest after
        /// each add: for 1..5 and count 2 it returns 4, 5. A count of 0 gives an empty result, and
        /// a negative count makes the Queue constructor throw.
        /// </summary>
        public static IEnumerable<T> TakeLast<T> (this IEnumerable<T> source, int count)
        {
            if (source == null)
                source = Enumerable.Empty<T>();

            var queue = new Queue<T>(count);

            foreach(var item in source)
            {
                queue.Enqueue(item);

                if(queue.Count > count)
                    queue.Dequeue();
            }

            return queue;
        }

        /// <summary>
        /// Keeps the first item of each key, in the order the keys first appear: for {a1, b1, a2}
        /// keyed by letter it gives a1, b1.
        /// </summary>
        public static IEnumerable<TSource> Unique<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            return source
                .GroupBy(keySelector)
                .Select(g => g.First());
        }

        public static IEnumerable<TKey> SelectUnique<TSource, TKey>(this IEnumerable<TSource> source,
                                                                    Func<TSource, TKey> keySelector)
        {
            return source
                .GroupBy(keySelector)
                .Select(group => group.Key);
        }

        /// <summary>
        /// Yields the items of first and then of second, skipping any item whose key was already
        /// seen, including repeats within first. With no selectors every key is the same, so only
        /// the very first item comes back. The seen keys sit in a List that is searched for each
        /// item.
        /// </summary>
        public static IEnumerable<TSource> UnionBy<TSource, TKey>(this IEnumerable<TSource> first,
                                                                  IEnumerable<TSource> second,
                                                                  params Func<TSource, TKey>[] keySelector)
        {
            var set = new List<string>();

            foreach (var source in first)
            {
                var key = string.Join("_", keySelector.Select(selector => selector(source)));

                if (!set.Contains (key))
                {
                    set.Add(key);

                    yield return source;
                }
            }

            foreach (var source in second)
            {
                var key = string.Join("_", keySelector.Select(selector => selector(source)));

                if (!set.Contains (key))
                {
                    set.Add(key);

                    yield return source;
                }
            }
        }

        /// <summary>
        /// Reads first only for its keys and yields the items of second whose key appears neither
        /// in first nor earlier in second: first {1, 2} and second {2, 3, 3} by identity give 3
        /// once.
        /// </summary>
        public static IEnumerable<TSource> OuterRightJoin<TSource, TKey>(this IEnumerable<TSource> first,
                                                                         IEnumerable<TSource> second,
                                                                         params Func<TSource, TKey>[] keySelector)
        {
            List<string> set = new List<string>();

            foreach (var source in first)
            {
                var key = string.Join("_", keySelector.Select(selector => selector(source)));

                if (!set.Contains (key))
                {
                    set.Add(key);
                }
            }

            foreach (var source in second)
            {
                var key = string.Join("_", keySelector.Select(selector => selector(source)));

                if (!set.Contains (key))
                {
                    set.Add(key);

                    yield return source;
                }
            }
        }

        /// <summary>
        /// A null source gives the shared empty array, an array is returned as the same instance,
        /// and anything else is copied by ToArray.
        /// </summary>
        public static T[] ToArrayOptimized<T>(this IEnumerable<T> source)
            => source == null ? Empty<T>.Array : source as T[] ?? source.ToArray();
        /// <summary>
        /// Holds one zero-length array per element type, created once and reused for every null
        /// source.
        /// </summary>
        private static class Empty<T>
        {
            public static readonly T[] Array = new T[0];
        }

        /// <summary>
        /// Puts a in front of b; b is only enumerated when the result is.
        /// </summary>
        public static IEnumerable <T> Join <T>(this T a, IEnumerable <T> b)
            => new List <T> {a}.Concat(b);

        /// <summary>
        /// Same, but copied at once into a new array one item longer than b.
        /// </summary>
        public static T[] Join <T>(this T a, T[] b)
            => new List <T> {a}.Concat(b).ToArray();
    }
}
