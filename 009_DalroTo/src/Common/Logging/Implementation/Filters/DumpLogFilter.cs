/*
 * Holds events in a dump while there is no target log. On the first write that has a target, it
 * replays the held events before the new one.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using DalroTo.Common.Logging.Implementation.Events;
using DalroTo.Common.Logging.Implementation.Logs;


namespace DalroTo.Common.Logging.Implementation.Filters
{
	public class DumpLogFilter : PassFilter
	{
		readonly ILogDump _dump;

		public DumpLogFilter (ILogDump dump)
		{
			_dump = dump;
		}
		public override void Write (ILog targetLog, ILogFilter nextfilter, ILogEvent logEvent)
		{
			// The rest of the chain is skipped here, so held events have not yet passed through
			// later filters.
			if (targetLog == null) {
				base.Write (_dump, null, logEvent);
				return;
			}

			foreach (var dumpEvent in _dump.Dump ()) {
				base.Write (targetLog, nextfilter, dumpEvent);
			}
			base.Write (targetLog, nextfilter, logEvent);
		}
	}
}
