/*
 * Replays a stored set of key/value pairs into log data; QueueLog uses it to keep an event's
 * already fixed values.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using DalroTo.Common.Logging.Implementation.Serialization;


namespace DalroTo.Common.Logging.Implementation.Events
{
	public class DictionaryLogEvent : ILogEvent
	{
		readonly IDictionary _dict;

		public DictionaryLogEvent (IDictionary dict)
		{
			// A null dictionary replays nothing.
			_dict = dict ?? new Hashtable  ();
		}
		public void Fix (ILogData data)
		{
			foreach (DictionaryEntry entry in _dict) {
				data.Set (entry.Key, entry.Value);
			}
		}
	}
}
