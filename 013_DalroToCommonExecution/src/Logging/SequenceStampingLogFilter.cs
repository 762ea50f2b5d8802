/*
 * Stamps each log event with a sequence number, and on the first event and every thousandth after
 * it also writes a source record naming the machine and process. The counter is static, so every
 * instance of the filter shares one sequence.
 */
using System;
using System.Diagnostics;
using System.Threading;
using DalroTo.Common.Logging;
using DalroTo.Common.Logging.Implementation.Events;
using DalroTo.Common.Logging.Implementation.Filters;

namespace DalroTo.Common.Execution.Logging
{
	public class SequenceStampingLogFilter : PassFilter
	{
		public string StampKey { get; set; } = "#";

		private static readonly DateTime MachineTime;

		private static long _counter = 0; //first event will have it 1

		static SequenceStampingLogFilter()
		{
			// MachineTime is the local clock minus the Stopwatch reading, which estimates the
			// moment the Stopwatch timestamp read zero. It is logged as Uptime.
			var utcTimeStamp = DateTime.Now;

			var watchTimeStamp = TimeSpan.FromSeconds((double)Stopwatch.GetTimestamp() / Stopwatch.Frequency);

			MachineTime = (utcTimeStamp - watchTimeStamp);
		}

		public override void Write(ILog targetLog, ILogFilter nextfilter, ILogEvent logEvent)
		{
			var incremented = Interlocked.Increment(ref _counter);

			// Counts 1, 1001, 2001 and so on pass this test, so the source record comes just
			// before those events.
			if (incremented % 1000 == 1)
			{
				var proc = Process.GetCurrentProcess();

				var simpleNamedEvent = new NamedLogEvent(
					StampKey + ".Source",
					new MessageLogEvent
					(
						new
						{
							Machine = new
							{
								Name = Environment.MachineName,
								Uptime = MachineTime,
							},
							Process = new
							{
								Id = proc.Id,
								Name = proc.ProcessName,
								Startup = proc.StartTime
							},
							Donor = incremented
						},
						null
					)
				);
				base.Write(targetLog, nextfilter, simpleNamedEvent);
			}

			// Wraps the original event with the counter value under StampKey, which is "#" by
			// default.
			logEvent = new MessageLogEvent(incremented, logEvent) { Key = StampKey};
			base.Write(targetLog, nextfilter, logEvent);
		}
	}
}
