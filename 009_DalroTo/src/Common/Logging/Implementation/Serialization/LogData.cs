/*
 * Gives events a key/value view over a dictionary and passes every stored value through an IFix.
 * Set with a key replaces that key's value. Add collects values into a list under the data key,
 * "Data" by default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography;
using DalroTo.Common.Logging.Implementation.Serialization.DataModifiers;


namespace DalroTo.Common.Logging.Implementation.Serialization
{
	public class LogData : ILogData
	{
		readonly IFix _fix;
		readonly IDictionary _dict;
		readonly string _dataKey;

		public LogData (IFix fix, IDictionary dict) : this ("Data", fix, dict)
		{}
		public LogData (string dataKey, IFix fix, IDictionary dict)
		{
			if (dataKey == null)
				throw new ArgumentNullException ("dataKey");
			if (fix == null)
				throw new ArgumentNullException ("fix");
			if (dict == null)
				throw new ArgumentNullException ("dict");

			_dataKey  = dataKey;
			_fix      = fix;
			_dict     = dict;
		}

		public object Get (object key)
		{
			if (!_dict.Contains (key))
				return null;

			return _dict [key];
		}
		public void Add (object value)
		{
			this.Set (null, value);
		}
		public void Set (object key, object value)
		{
			// Null values are dropped, so nothing is stored and any earlier value under the key
			// stays.
			if (value == null)
				return;

			// Keyless values are appended: Add(1) stores [1], then Add(2) stores [1, 2]. A
			// non-enumerable value already there becomes the first item of the list. A string
			// already there is IEnumerable and is split into its characters.
			if (key == null) {
				key = _dataKey;
				var data = Get (key);
				if (data == null)
					value = new object [] {value};
				else {
					var list = data as IEnumerable;
					List <object> items;
					if (list != null)
						items = new List <object> (list.Cast <object> ());
					else {
						items = new List<object> ();
						items.Add (data);
					}
					items.Add (value);
					value = items;
				}
			}

			_fix.Update (_dict, key, value);
		}

		public IEnumerator GetEnumerator ()
		{
			// Keys are copied to an array first, so the dictionary can change while a caller
			// enumerates.
			return _dict.Keys.Cast<object> ().ToArray ().GetEnumerator ();
		}
	}
}
