/*
 * Writes a value as one line of text. Null becomes (null), primitives are written bare, and
 * strings, dates, times and other objects are quoted. Dictionaries become { key = value, ... } and
 * collections become [ a, b ].
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography;
using System.Text;


namespace DalroTo.Common.Logging.Implementation.Serialization
{
	public class SimpleStr : IStr
	{
		public string Serialize (object value)
		{
			var builder = new StringBuilder ();
			SerializeValue (value, builder);
			return builder.ToString ();
		}
		void SerializeValue (object value, StringBuilder sb)
		{
			// The order of checks matters. Strings are checked before IEnumerable so they are
			// quoted rather than split into characters. Dictionaries are checked before
			// IEnumerable because they are enumerable too.
			if (SerializeNull (value, sb)
				|| SerializePrimitive (value, sb)
				|| SerializeSimple (value, sb)
				|| SerializeDict (value as IDictionary, sb)
				|| SerializeArray (value as IEnumerable, sb))
				return;
			this.SerializeToString (value, sb);
		}
		void SerializeToString (object value, StringBuilder sb)
		{
			sb.Append (string.Format ("\"{0}\"", value));
		}
		bool SerializeNull (object value, StringBuilder sb)
		{
			if (value != null)
				return false;
			sb.Append ("(null)");
			return true;
		}
		bool SerializePrimitive (object value, StringBuilder sb)
		{
			if (value == null || !value.GetType ().IsPrimitive)
				return false;
			// Append uses the value's ToString, so true prints as True, a char prints as the bare
			// character, and a double's decimal separator follows the current culture.
			sb.Append (value);
			return true;
		}
		bool SerializeSimple (object value, StringBuilder sb)
		{
			if (value is string || value is DateTime || value is TimeSpan) {
				this.SerializeToString (value, sb);
				return true;
			}
			return false;
		}
		bool SerializeDict (IDictionary dict, StringBuilder sb)
		{
			if (dict == null)
				return false;

			sb.Append ("{ ");

			var first = true;
			foreach (var key in dict.Keys) {
				if (!first)
					sb.Append (", ");
				first = false;
				// Keys are written bare as their ToString text, while values recurse through
				// SerializeValue.
				sb.AppendFormat ("{0} = ", key);
				SerializeValue (dict [key], sb);
			}

			// An empty dictionary gives "{  }", with two spaces.
			sb.Append (" }");
			return true;
		}
		bool SerializeArray (IEnumerable enumerable, StringBuilder sb)
		{
			if (enumerable == null)
				return false;

			sb.Append ("[ ");

			var first = true;
			foreach (var value in enumerable) {
				if (!first)
					sb.Append (", ");
				first = false;
				SerializeValue (value, sb);
			}

			// For example, 1 and "a" give [ 1, "a" ], and an empty collection gives "[  ]".
			sb.Append (" ]");
			return true;
		}
	}
}
