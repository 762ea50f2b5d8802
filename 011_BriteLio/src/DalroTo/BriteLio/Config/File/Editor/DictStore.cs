/*
 * Holds values in a string dictionary, either the given one, which is edited in place, or a new
 * one. SetValue with null removes the key, and GetValue reports false for an absent or null entry,
 * so null never reaches callers as a value. Add together with the enumerator allows collection
 * initializers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace DalroTo.BriteLio.Config.File.Editor
{
    public class DictStore : IKeyValueStore, IEnumerable
    {
        public readonly IDictionary<string, string> dict;

        public DictStore(IDictionary<string, string> dict = null)
        {
            this.dict = dict ?? new Dictionary<string, string>();
        }

        public void Add(string name, string value)
        {
            SetValue(name, value);
        }

        public IEnumerator GetEnumerator()
        {
            return dict.GetEnumerator();
        }

        public bool GetValue(string name, out string value)
        {
            return dict.TryGetValue(name, out value) && value != null;
        }

        public string[] GetValueNames()
        {
            return dict.Keys.ToArray();
        }

        public void SetValue(string name, string value)
        {
            if (value == null)
                dict.Remove(name);
            else
                dict[name] = value;
        }
    }
}
