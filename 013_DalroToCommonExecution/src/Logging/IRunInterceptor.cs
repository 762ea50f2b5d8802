/*
 * Two pass filters that decide whether a log event goes on. One also copies each event to a second
 * log while Debug is on. The other drops events while Silence is on.
 */
using System.Diagnostics;
using DalroTo.Common.Config;
using DalroTo.Common.Logging;
using DalroTo.Common.Logging.Implementation.Events;
using DalroTo.Common.Logging.Implementation.Filters;

namespace DalroTo.Common.Execution.Logging
{
	public class DebuggingLogFilter : PassFilter
	{
		public bool Debug
		{
			get;
			set;
		}

		public ILog Log { get; set; }

		public override void Write(ILog targetLog, ILogFilter nextfilter, ILogEvent logEvent)
		{
			if (Debug)
			{
				// The copy goes to Log with no next filter. The event then still goes down the
				// normal chain below.
				base.Write(Log, null, logEvent);
			}

			base.Write(targetLog, nextfilter, logEvent);
		}
	}

	public class SilencingLogFilter : PassFilter
	{
		public bool Silence
		{
			get;
			set;
		}

		public override void Write(ILog targetLog, ILogFilter nextfilter, ILogEvent logEvent)
		{
			if (!Silence)
			{
				base.Write(targetLog, nextfilter, logEvent);
			}
		}
	}
}
