/*
 * Turns one event into text. It fixes the event into a new Hashtable through LogData and hands
 * that dictionary to an IStr.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using DalroTo.Common.Logging.Implementation.Events;


namespace DalroTo.Common.Logging.Implementation.Serialization
{
	public class LogEventSerializer
	{
		public static readonly LogEventSerializer Simple = new LogEventSerializer (new SimpleFix (), new SimpleStr ());

		readonly IStr _str;
		readonly IFix _fix;

		public LogEventSerializer (IFix fix, IStr str)
		{
			_str = str ?? new SimpleStr ();
			_fix = fix ?? new SimpleFix ();
		}
		public string Serialize (ILogEvent logEvent)
		{
			// Hashtable has no fixed key order, so the order of fields in the text can vary.
			var data  = new Hashtable ();
			var store = new LogData (_fix, data);
			logEvent.Fix (store);

			return _str.Serialize (data);
		}
	}
}
