/*
 * Sends each event through a configuration's filter chain to its target log.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using DalroTo.Common.Logging;
using DalroTo.Common.Logging.Implementation.Configuration;
using DalroTo.Common.Logging.Implementation.Events;
using DalroTo.Common.Logging.Implementation.Filters;


namespace DalroTo.Common.Logging.Implementation.Logs
{
	public class ConfiguredLog : ILog
	{
		readonly ILogConfiguration _logConfiguration;
		protected readonly ILogFilter DefaultFilter;

		public ConfiguredLog (ILogConfiguration logConfiguration)
		{
			if (logConfiguration == null)
				throw new ArgumentNullException ("logConfiguration");

			_logConfiguration = logConfiguration;
			DefaultFilter     = PassFilter.Instance;
		}
		public void Write (ILogEvent logEvent)
		{
			// Target and Filter are read on every write, so logs and filters registered later on a
			// shared configuration also reach loggers created earlier. A null target is passed on
			// as it is: PassFilter then throws, while DumpLogFilter holds the event.
			var target = _logConfiguration.Target;
			var filter = _logConfiguration.Filter ?? DefaultFilter ?? PassFilter.Instance;
			filter.Write (target, null, logEvent);
		}
	}
}
