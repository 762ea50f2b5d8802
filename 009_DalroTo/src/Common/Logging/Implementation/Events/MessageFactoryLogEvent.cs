/*
 * Adds a message computed on demand under Key ("Message" by default), after the wrapped event has
 * added its own fields.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using DalroTo.Common.Logging.Implementation.Serialization;


namespace DalroTo.Common.Logging.Implementation.Events
{
	public class MessageFactoryLogEvent : ILogEvent
	{
		readonly ILogEvent _logEvent;

		LateValue <object> _data;

		public string Key { get; set; }
		public Func <object> Message {
			// Returns the cached GetValue, so the factory runs at most once per event however
			// often Fix is called. If the factory throws, that first Fix fails and later calls
			// yield null, which LogData skips.
			get { return _data.GetValue; }
			set { _data = new LateValue <object> (value); }
		}

		public MessageFactoryLogEvent (Func <object> dataFactory, ILogEvent logEvent)
		{
			_logEvent = logEvent;
			this.Message = dataFactory;

			this.Key = "Message";
		}
		public void Fix (ILogData data)
		{
			if (_logEvent != null)
				_logEvent.Fix (data);
			data.Set (this.Key, this.Message ());
		}
	}
}
