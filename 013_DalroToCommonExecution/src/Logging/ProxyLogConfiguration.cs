/*
 * Forwards every log-configuration call to a destination that can be swapped at run time but never
 * set to null, so anything holding the proxy follows the swap.
 */
using System;
using DalroTo.Common.Logging;
using DalroTo.Common.Logging.Implementation.Configuration;
using DalroTo.Common.Logging.Implementation.Filters;

namespace DalroTo.Common.Execution.Logging
{
	public class ProxyLogConfiguration : ILogConfiguration
	{
		public ILogConfiguration Destination
		{
			get
			{
				return _destination;
			}
			set
			{
				if(value == null)
				{
					throw new ArgumentNullException(nameof(value));
				}

				_destination = value;
			}
		}
		public void RegisterFilters(params ILogFilter[] newFilters)
		{
			Destination.RegisterFilters(newFilters);
		}

		public void RegisterLogs(params ILog[] newLogs)
		{
			Destination.RegisterLogs(newLogs);
		}

		public ILog Target
		{
			get
			{
				return Destination.Target;
			}
		}

		public ILogFilter Filter
		{
			get
			{
				return Destination.Filter;
			}
		}

		/// <summary>
		/// The starting destination is a private LogConfiguration. Filters and logs registered
		/// before a swap stay on it unless the caller copies them over.
		/// </summary>
		private ILogConfiguration _destination = new LogConfiguration();
	}
}
