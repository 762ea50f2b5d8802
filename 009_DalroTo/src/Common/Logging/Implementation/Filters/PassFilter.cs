/*
 * The base filter: it hands an event to the next filter if there is one, otherwise to the target
 * log.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using DalroTo.Common.Logging.Implementation.Events;
using DalroTo.Common.Logging.Implementation.Logs;


namespace DalroTo.Common.Logging.Implementation.Filters
{
	public class PassFilter : ILogFilter
	{
		public static readonly ILogFilter Instance = new PassFilter ();

		public virtual void Write (ILog targetLog, ILogFilter nextfilter, ILogEvent logEvent)
		{
			if (nextfilter != null) {
				// Null is passed as the next filter because a FilterChainLink carries its own
				// tail.
				nextfilter.Write (targetLog, null, logEvent);
				return;
			}
			if (targetLog != null) {
				targetLog.Write (logEvent);
				return;
			}
			// With neither a next filter nor a target, the event has nowhere to go.
			throw new InvalidOperationException ("Logging is misconfigured: no log available");
		}
	}
}
