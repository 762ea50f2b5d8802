/*
 * Maps keys to weakly held values in a ConcurrentDictionary, with an optional filter that decides
 * which values are stored and which are visible. Add drops a rejected value silently, and reads
 * return nothing for a value that was collected or that the filter now rejects. Such stale entries
 * stay in the dictionary, counted by Keys, Count and ContainsKey, until a lookup that hits one
 * starts a background Scrub that removes every entry failing the filter.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace BriteLio.Common.Tasks
{
    internal class WeakDictionary<TKey, TValue> : IDictionary<TKey, TValue> where TValue : class
    {
        /// <summary>
        /// Null means every live value is accepted.
        /// </summary>
        private readonly Func<TValue, bool> _accept;
        private readonly ConcurrentDictionary<TKey, WeakReference> _dict;
        private int _scrub;

        public WeakDictionary(Func<TValue, bool> accept = null)
        {
            _dict = new ConcurrentDictionary<TKey, WeakReference>();
            _accept = accept;
        }

        private bool Accept(WeakReference wr)
        {
            TValue ignore;
            return Accept(wr, out ignore);
        }

        private bool Accept(WeakReference wr, out TValue value)
        {
            value = default(TValue);
            // If the target is collected after the IsAlive check, Target yields null and the
            // filter receives null.
            return wr.IsAlive && Accept(value = (wr.Target != null ? wr.Target as TValue : null));
        }

        private bool Accept(TValue value)
        {
            return _accept == null || _accept(value);
        }

        private void ScrubStart()
        {
            // Incrementing, then decrementing when the race is lost, keeps at most one Scrub
            // scheduled; a lookup made during a scrub starts no second one.
            if (1 == Interlocked.Increment(ref _scrub))
            {
                System.Threading.Tasks.Task.Factory.StartNew(Scrub);
            }
            else
            {
                Interlocked.Decrement(ref _scrub);
            }
        }

        private int Scrub()
        {
            try
            {
                // ToArray ends the scan before the first removal, and Count is what forces the
                // lazy Del calls to run.
                return _dict
                    .Where(kvp => !Accept(kvp.Value))
                    .Select(kvp => kvp.Key)
                    .ToArray()
                    .Where(Del)
                    .Count();
            }
            finally
            {
                Interlocked.Decrement(ref _scrub);
            }
        }

        private TValue Get(TKey key)
        {
            TValue ret;
            TryGetValue(key, out ret);
            return ret;
        }

        private bool Del(TKey key)
        {
            WeakReference wr;
            return _dict.TryRemove(key, out wr);
        }

        private IEnumerable<KeyValuePair<TKey, TValue>> Dump()
        {
            // Pairs for collected or rejected values carry null, since Get returns the default.
            return _dict.Keys.Select(key => new KeyValuePair<TKey, TValue>(key, Get(key)));
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            WeakReference wr;
            if (_dict.TryGetValue(key, out wr))
            {
                if (Accept(wr, out value))
                {
                    return true;
                }

                // Scrubbing starts only here; a key that is simply missing does not start it.
                ScrubStart();
            }

            value = default(TValue);
            return false;
        }

        public void Add(TKey key, TValue value)
        {
            // A rejected value leaves any earlier entry under the key in place; with
            // SimpleTaskManager's filter, a task that has already succeeded is never stored.
            if (!Accept(value))
            {
                return;
            }

            var wr = new WeakReference(value);
            // Replaces an existing entry, so both the indexer setter and Add overwrite.
            _dict.AddOrUpdate(key, wr, (k, v) => wr);
        }

        ICollection<TKey> IDictionary<TKey, TValue>.Keys
        {
            get { return _dict.Keys; }
        }

        ICollection<TValue> IDictionary<TKey, TValue>.Values
        {
            get
            {
                // Collected and rejected values are left out, so this can hold fewer items than
                // Count reports.
                return _dict.Values
                    .Select(v => v.IsAlive ? v.Target as TValue : default(TValue))
                    .Where(v => v != null && Accept(v))
                    .ToArray();
            }
        }

        int ICollection<KeyValuePair<TKey, TValue>>.Count
        {
            get { return _dict.Count; }
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
        {
            get { return false; }
        }

        TValue IDictionary<TKey, TValue>.this[TKey key]
        {
            // Returns null for a missing, collected or rejected key instead of throwing.
            get { return Get(key); }
            set { Add(key, value); }
        }

        bool IDictionary<TKey, TValue>.ContainsKey(TKey key)
        {
            return _dict.ContainsKey(key);
        }

        bool IDictionary<TKey, TValue>.Remove(TKey key)
        {
            return Del(key);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Clear()
        {
            _dict.Clear();
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            TValue value;
            // Matches by reference, so an equal but distinct value does not count.
            return TryGetValue(item.Key, out value) && object.ReferenceEquals(value, item.Value);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            Dump().ToArray().CopyTo(array, arrayIndex);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes by key alone, whatever value the pair holds.
            return Del(item.Key);
        }

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            return Dump().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Dump().GetEnumerator();
        }
    }
}
