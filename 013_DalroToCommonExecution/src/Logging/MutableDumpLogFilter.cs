/*
 * Queues log events in a dump log while they arrive with no target log. Once a target is present,
 * or after Disable is set, the queued events are replayed to the target ahead of each new event.
 */
using System;
using DalroTo.Common.Logging;
using DalroTo.Common.Logging.Implementation.Events;
using DalroTo.Common.Logging.Implementation.Filters;
using DalroTo.Common.Logging.Implementation.Logs;

namespace DalroTo.Common.Execution.Logging
{
	public class MutableDumpLogFilter : PassFilter
	{
		private readonly ILogDump _dumpLog;

		public MutableDumpLogFilter(ILogDump dumpLog)
		{
			if(dumpLog == null)
			{
				throw new ArgumentNullException(nameof(dumpLog));
			}

			_dumpLog = dumpLog;
		}

		public bool Disable { get; internal set; }

		public override void Write(ILog targetLog, ILogFilter nextfilter, ILogEvent logEvent)
		{
			// A null target means no real log is attached yet. Disable is set from inside the
			// assembly by LogPlugin.Configure, which ends this queuing.
			if (targetLog == null && !Disable)
			{
				base.Write(_dumpLog, null, logEvent);
			}
			else
			{
				if (_dumpLog != null)
				{
					foreach (var replayEvent in _dumpLog.Dump())
					{
						base.Write(targetLog, nextfilter, replayEvent);
					}
				}

				base.Write(targetLog, nextfilter, logEvent);
			}
		}
	}
}
