/*
 * Adds a fixed message under Key ("Message" by default), after the wrapped event has added its own
 * fields.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using DalroTo.Common.Logging.Implementation.Serialization;


namespace DalroTo.Common.Logging.Implementation.Events
{
	public class MessageLogEvent : ILogEvent
	{
		readonly ILogEvent _logEvent;

		public string Key { get; set; }
		public object Message { get; set; }

		public MessageLogEvent (object data, ILogEvent logEvent)
		{
			_logEvent = logEvent;

			this.Message = data;

			this.Key = "Message";
		}
		public void Fix (ILogData data)
		{
			// The wrapped event goes first, so this message overwrites any value it set under the
			// same key; a null message is skipped by LogData.
			if (_logEvent != null)
				_logEvent.Fix (data);

			data.Set (this.Key, this.Message);
		}
	}
}
