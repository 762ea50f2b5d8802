/*
 * Dictionary whose values are held as WeakReference objects in _dict, so a value can be garbage
 * collected while its key stays. A value counts as present only while its target is alive and
 * passes the optional _accept predicate. Add silently skips values that fail the predicate. A
 * lookup that hits a dead or rejected entry starts a background scrub that removes all such
 * entries, and the _scrub counter lets only one scrub run at a time. Count, Keys and ContainsKey
 * still see entries that have not yet been scrubbed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BriteLio.Common.Tasks
{
    internal partial class WeakDictionary<TKey, TValue> : IDictionary<TKey, TValue>
        where TValue : class
    {
        private readonly Func<TValue, bool> _accept;


        private bool Accept(WeakReference wr) => this.Accept(wr, out _);

        private bool Accept(WeakReference wr, out TValue value)
        {
            value = default;
            if (!wr.IsAlive) return false;

            var tmp = wr.IsAlive ? wr.Target as TValue : default;
            value = tmp;

            return this.Accept(tmp);
        }

        private bool Accept(TValue value) => this._accept == null || this._accept(value);

        private int _scrub;

        private void ScrubStart()
        {
            // Only the caller that moves the counter from 0 to 1 starts a scrub. A concurrent
            // caller sees 2, restores 1 and returns, and the finally block in Scrub brings the
            // counter back to 0.
            if (1 != Interlocked.Increment(ref this._scrub))
            {
                Interlocked.Decrement(ref this._scrub);
                return;
            }
            Task.Factory.StartNew(this.Scrub);
        }

        private int Scrub()
        {
            try
            {
                // Keys are copied to an array before removal, so _dict is not changed while the
                // query still reads it. The result is the number of keys actually removed.
                return (from kvp in this._dict
                        where !this.Accept(kvp.Value)
                        select kvp.Key).ToArray().Where(this.Del).Count();
            }
            finally
            {
                Interlocked.Decrement(ref this._scrub);
            }
        }


        private TValue Get(TKey key)
        {
            TValue tmp;
            this.TryGetValue(key, out tmp);
            return tmp;
        }

        private bool Del(TKey key) => this._dict.TryRemove(key, out _);

        /// <summary>
        /// Yields every stored key, pairing dead or rejected entries with a null value.
        /// </summary>
        private IEnumerable<KeyValuePair<TKey, TValue>> Dump() => from key in this._dict.Keys select new KeyValuePair<TKey, TValue>(key, this.Get(key));


        public bool TryGetValue(TKey key, out TValue value)
        {
            if (this._dict.TryGetValue(key, out var wr))
            {
                if (this.Accept(wr, out value)) return true;
                this.ScrubStart();
            }
            value = default;
            return false;
        }

        public void Add(TKey key, TValue value)
        {
            if (!this.Accept(value))
                return;

            var wr = new WeakReference(value);
            // An existing key is overwritten with the new weak reference.
            this._dict.AddOrUpdate(key, wr, (k, v) => wr);
        }


        ICollection<TKey> IDictionary<TKey, TValue>.Keys => this._dict.Keys;

        /// <summary>
        /// Returns only live, accepted values, as a snapshot array.
        /// </summary>
        ICollection<TValue> IDictionary<TKey, TValue>.Values => (from v in this._dict.Values select v.IsAlive ? (v.Target as TValue) : default(TValue)).Where(v => v != null && this.Accept(v)).ToArray();

        int ICollection<KeyValuePair<TKey, TValue>>.Count => this._dict.Count;

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly => false;

        TValue IDictionary<TKey, TValue>.this[TKey key] { get => this.Get(key); set => this.Add(key, value); }


        bool IDictionary<TKey, TValue>.ContainsKey(TKey key) => this._dict.ContainsKey(key);

        bool IDictionary<TKey, TValue>.Remove(TKey key) => this.Del(key);


        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) => this.Add(item.Key, item.Value);

        void ICollection<KeyValuePair<TKey, TValue>>.Clear() => this._dict.Clear();

        /// <summary>
        /// Value matching uses reference equality, since TValue is constrained to class types.
        /// </summary>
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) => this.TryGetValue(item.Key, out var tmp) && tmp == item.Value;

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => this.Dump().ToArray().CopyTo(array, arrayIndex);

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) => this.Del(item.Key);

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() => this.Dump().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.Dump().GetEnumerator();
    }
}
