/*
 * Builds a dotted event name under Key ("Name" by default) by putting its own name in front of the
 * name the wrapped event left in the data.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography;
using DalroTo.Common.Logging.Implementation.Serialization;


namespace DalroTo.Common.Logging.Implementation.Events
{
	public class NamedLogEvent : ILogEvent
	{
		readonly ILogEvent _logEvent;

		public string Name { get; set; }
		public string Key { get; set; }

		public NamedLogEvent (string name, ILogEvent logEvent)
		{
			_logEvent = logEvent;

			this.Name = name;

			this.Key = "Name";
		}
		public void Fix (ILogData data)
		{
			if (_logEvent != null)
				_logEvent.Fix (data);

			// A missing name reads as empty. dataNameIsNotEmpty tests this.Name and
			// myNameIsNotEmpty tests the stored name. When both are set they are joined; otherwise
			// whichever one is set is kept, and if neither is, the result is empty.
			var dataName = Convert.ToString (data.Get (this.Key));
			var myName   = this.Name;

			var dataNameIsNotEmpty = !string.IsNullOrEmpty (myName);
			var myNameIsNotEmpty = !string.IsNullOrEmpty (dataName);
			var fullName = (myNameIsNotEmpty && dataNameIsNotEmpty) ? this.Concat (myName, dataName)
						   : ((dataNameIsNotEmpty) ? myName : myNameIsNotEmpty ? dataName : string.Empty);

			data.Set (this.Key, fullName);
		}

		private string Concat(string myName, string otherName)
		{
			var minlength = Math.Min(myName.Length, otherName.Length);
			var position = 0;
			for (var cur = 0; cur < minlength; cur++)
			{
				if (myName[cur] == '.')
					position = cur;

				if (myName[cur] != otherName[cur])
					break;
			}

			// position is the last dot of myName within the prefix it shares with otherName. From
			// index 7 on, otherName is cut at that dot and the parts are joined with two dots.
			// "Alpha.Beta.Parent" and "Alpha.Beta.Child.Enter" share up to the dot at 10, giving
			// "Alpha.Beta.Parent.." followed by ".Child.Enter". "A" and "B.Enter" give
			// "A.B.Enter".
			if (position >= 7)
				return string.Format("{0}..{1}", myName, otherName.Substring(position));

			return string.Format("{0}.{1}", myName, otherName);
		}
	}
}
