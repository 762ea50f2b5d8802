/*
 * Sends every event straight to QuietLog, which discards it; both Register methods ignore their
 * arguments, so this configuration cannot be changed.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using DalroTo.Common.Logging.Implementation.Filters;
using DalroTo.Common.Logging.Implementation.Logs;


namespace DalroTo.Common.Logging.Implementation.Configuration
{
	public sealed class QuietLogConfiguration : ILogConfiguration
	{
		public ILogFilter Filter { get { return PassFilter.Instance; } }
		public ILog Target { get { return QuietLog.Instance; } }

		public void RegisterFilters (params ILogFilter [] newFilters)
		{}
		public void RegisterLogs (params ILog [] newLogs)
		{}
	}
}
