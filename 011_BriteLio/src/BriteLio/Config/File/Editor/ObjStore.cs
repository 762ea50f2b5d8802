/*
 * Exposes named string values of an object as an IKeyValueStore through a Definition, which is a
 * table of named getter and setter delegates. A Definition is built once, typically with a
 * collection initializer, and MakeStore pairs it with an object; the store just forwards each call
 * together with that object. Value names are the getter keys, and a name missing from the table
 * throws InvalidOperationException instead of reporting false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BriteLio.Config.File.Editor
{
    public class ObjStore<T> : IKeyValueStore
    {
        readonly T Obj;
        readonly Definition Def;

        public ObjStore(T obj, Definition def)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            if (def == null) throw new ArgumentNullException("def");
            Def = def;
            Obj = obj;
        }

        /// <summary>
        /// Never returns false: a known name always yields its getter's result, and an unknown one
        /// throws.
        /// </summary>
        public bool GetValue(string name, out string value)
        {
            return Def.GetValue(Obj, name, out value);
        }

        public void SetValue(string name, string value)
        {
            Def.SetValue(Obj, name, value);
        }
        public string[] GetValueNames()
        {
            return Def.ToArray();
        }

        public class Definition : System.Collections.Generic.IEnumerable<string>
        {
            readonly IDictionary<string, Func<T, string>> Getters;
            readonly IDictionary<string, Action<T, string>> Setters;

            /// <summary>
            /// Copying duplicates the source's dictionaries, so later Add calls on either
            /// definition leave the other unchanged; the delegates themselves are shared.
            /// </summary>
            public Definition(Definition copyfrom = null)
            {
                Getters = copyfrom == null ? new Dictionary<string, Func<T, string>>() : new Dictionary<string, Func<T, string>>(copyfrom.Getters);
                Setters = copyfrom == null ? new Dictionary<string, Action<T, string>>() : new Dictionary<string, Action<T, string>>(copyfrom.Setters);
            }

            /// <summary>
            /// Called by collection initializers; adding a name again replaces both of its
            /// delegates.
            /// </summary>
            public void Add(string propname, Func<T, string> getter, Action<T, string> setter)
            {
                Getters[propname] = getter;
                Setters[propname] = setter;
            }

            public IKeyValueStore MakeStore(T obj)
            {
                return new ObjStore<T>(obj, this);
            }

            /// <summary>
            /// Enumerates getter names only, which GetValueNames and line-based regex definitions
            /// use as the list of values.
            /// </summary>
            public IEnumerator<string> GetEnumerator()
            {
                return Getters.Keys.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }

            public bool GetValue(T obj, string name, out string value)
            {
                Func<T, string> getter;
                if (Getters.TryGetValue(name, out getter))
                {
                    value = getter(obj);
                    return true;
                }

                throw new InvalidOperationException(string.Format("Unknown value {0}", name));
            }

            public void SetValue(T obj, string name, string value)
            {
                Action<T, string> setter;
                if (Setters.TryGetValue(name, out setter))
                {
                    setter(obj, value);
                    return;
                }

                throw new InvalidOperationException(string.Format("Unknown value {0}", name));
            }
        }
    }
}
