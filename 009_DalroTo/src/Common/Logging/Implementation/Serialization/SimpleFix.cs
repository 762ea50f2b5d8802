/*
 * Reduces values to strings, primitives, string-keyed dictionaries and arrays before storing them
 * into a target dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace DalroTo.Common.Logging.Implementation.Serialization
{
	public class SimpleFix : IFix
	{
		const string ValueKeyDefault = "Value";

		public string ValueKey { get; set; }

		public SimpleFix ()
		{
			this.ValueKey = ValueKeyDefault;
		}

		public virtual void Update (IDictionary target, object desiredKey, object source)
		{
			if (target == null)
				throw new ArgumentNullException ("target");
			if (source == null)
				return;

			var dict = source as IDictionary;
			// A plain value goes under desiredKey, else ValueKey, else "Value". A dictionary
			// source is instead spread into the target entry by entry, and desiredKey is ignored.
			if (dict == null) {
				target [this.FixKey (desiredKey ?? ValueKey ?? ValueKeyDefault)] = FixValue (source);
				return;
			}
			foreach (var key in dict.Keys) {
				target [FixKey (key)] = FixValue (dict [key]);
			}
		}
		protected virtual object FixValue (object value)
		{
			// Primitives and strings are kept as they are; dictionaries are converted entry by
			// entry; enumerables are converted element by element; anything else becomes its
			// ToString text.
			if (value == null || value.GetType ().IsPrimitive || value is string)
				return value;

			var dictionary = value as IDictionary;
			if (dictionary != null) {
				var fixedDictionary = new Dictionary<object, object> ();
				foreach (DictionaryEntry entry in dictionary) {
					fixedDictionary [FixKey (entry.Key)] = FixValue (entry.Value);
				}
				return fixedDictionary;
			}

			var enumerable = value as IEnumerable;
			// Strings were handled above, so only other collections reach here. DateTime, decimal
			// and other non-primitive structs fall through to their ToString text.
			if (enumerable != null)
				return FixArray (enumerable);

			return Convert.ToString (value);
		}

		protected virtual object FixArray (IEnumerable enumerable)
		{
			// ToArray runs lazy sequences now and captures their current items.
			return enumerable.Cast <object> ().Select (o => FixValue (o)).ToArray ();
		}
		protected virtual object FixKey (object key)
		{
			// A null key becomes the empty string.
			return Convert.ToString (key);
		}
	}
}
