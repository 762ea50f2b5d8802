/*
 * Holds the filter chain and target log that ConfiguredLog reads on each write. Regular starts
 * with a DumpLogFilter over QueueLog.Instance and no target, so its events are held by QueueLog
 * until a log is registered.
 */
using System.Linq;
using DalroTo.Common.Logging.Implementation.Filters;
using DalroTo.Common.Logging.Implementation.Logs;


namespace DalroTo.Common.Logging.Implementation.Configuration
{
	public class LogConfiguration : ILogConfiguration
	{
		public static readonly ILogConfiguration Regular;
		public static readonly ILogConfiguration Quiet;

		static LogConfiguration ()
		{
			Quiet   = new QuietLogConfiguration ();

			Regular = new LogConfiguration ();
			Regular.RegisterFilters (new DumpLogFilter (QueueLog.Instance));
		}

		public ILog Target         { get; private set; }
		public ILogFilter Filter   { get; private set; }

		public void RegisterFilters (params ILogFilter [] newFilters)
		{
			if (newFilters == null)
				return;
			// New filters go in front of the current chain, and Chain drops the null Filter on
			// first use. Registering A and then B gives B, then A, then the dump filter.
			Filter = FilterChainLink.Chain (newFilters.Concat (new [] {Filter}).ToArray ());
		}
		public void RegisterLogs (params ILog [] newLogs)
		{
			if (newLogs == null)
				return;
			Target = CompositeLog.Compose (newLogs.Concat (new [] { Target }).ToArray ());
		}
	}
}
