/*
 * Fans one event out to several logs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography;
using DalroTo.Common.Logging;
using DalroTo.Common.Logging.Implementation.Events;

namespace DalroTo.Common.Logging.Implementation.Logs
{
	public class CompositeLog : ILog
	{
		public static ILog Compose (params ILog [] logs)
		{
			if (logs == null)
				return null;
			logs = logs.Where (l => l != null).ToArray ();
			// Nulls are removed first. No logs give null and a single log is returned as it is, so
			// no wrapper is built for fewer than two logs.
			return (logs.Length == 0) ? null : (logs.Length == 1) ? logs [0] : new CompositeLog (logs);
		}

		readonly ILog [] _logs;

		public CompositeLog (params ILog [] logs)
		{
			_logs = logs == null ? new ILog[0] : logs.Where (l => l != null).ToArray ();
		}
		public void Write (ILogEvent logEvent)
		{
			var errors = new List <Exception> ();
			// Each log is tried even if an earlier one throws; afterwards all failures are thrown
			// together as one AggregateException.
			foreach (var log in _logs) {
				try {
					log.Write(logEvent);
				}
				catch (Exception e) {
					errors.Add (e);
				}
			}
			if (errors.Any ())
				throw new AggregateException ("Eriting logs failed", errors);
		}
	}
}
