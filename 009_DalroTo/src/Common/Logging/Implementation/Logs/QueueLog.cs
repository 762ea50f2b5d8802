/*
 * Buffers up to QueueSize events, already reduced to plain values, and writes older or overflowing
 * ones to standard error through TextLog. Dump drains the buffer so DumpLogFilter can replay it.
 * Dispose makes the size read as zero and writes out what is left; after that, each event is
 * written out at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using DalroTo.Common.Logging.Implementation.Events;
using DalroTo.Common.Logging.Implementation.Serialization;


namespace DalroTo.Common.Logging.Implementation.Logs
{
	public sealed class QueueLog : ILogDump
	{
		public static readonly ILogDump Instance = new QueueLog (new SimpleFix ());

		readonly IFix _fix;
		readonly Queue <ILogEvent> _queue = new Queue <ILogEvent> ();

		ushort _queueSize = 1000;

		int _disposing;
		public QueueLog (IFix fix)
		{
			_fix = fix ?? new SimpleFix ();
		}
		public void Dispose ()
		{
			Interlocked.Increment (ref _disposing);
			foreach (var @event in Dump ()) {
				Dispatch (@event);
			}
		}
		public void Write (ILogEvent logEvent)
		{
			if (logEvent == null)
				return;

			var data  = new Hashtable ();
			var store = new LogData (_fix, data);
			logEvent.Fix (store);
			// The event is fixed now into a plain dictionary, so values and message factories are
			// captured at write time.
			logEvent = new DictionaryLogEvent (data);

			var queue = false;
			if (this.ShouldDequeue || this.ShouldQueue) {
				lock (_queue) {
					// With QueueSize 1000 and 1000 events queued, the oldest one is written out,
					// leaving 999, and then the new event is queued. The newest 1000 events stay
					// in memory.
					while (this.ShouldDequeue)
						Dispatch (_queue.Dequeue ());
					if (ShouldQueue) {
						_queue.Enqueue (logEvent);
						queue = true;
					}
				}
			}
			// Reached when QueueSize is zero, for example after Dispose; the event is then written
			// out at once.
			if (!queue)
				Dispatch (logEvent);
		}
		public ushort QueueSize {
			// Reads as zero once disposal has begun, whatever value was set; the ushort type caps
			// it at 65535.
			get { return _disposing != 0 ? (ushort) 0 : _queueSize; }
			set { _queueSize = value; }
		}
		public IEnumerable <ILogEvent> Dump ()
		{
			lock (_queue) {
				var result = _queue.ToArray ();
				_queue.Clear ();
				return result;
			}
		}

		bool ShouldDequeue { get {
			return _queue.Count != 0 && !(_queue.Count < QueueSize);
		} }
		bool ShouldQueue { get {
			return _queue.Count < QueueSize;
		} }
		void Dispatch (ILogEvent logEvent)
		{
			TextLog.ConsoleErrorLog.Write (logEvent);
		}
	}
}
