/*
 * Fans one set of observers out over many monitors. Observers registered so far are handed to each
 * monitor as it is added, and each later observer is registered with every existing monitor, so
 * each monitor receives every observer. Presence queries concatenate the monitors' results, and
 * Stop is passed on to each monitor.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace DalroTo.Common.Presence.Monitors
{
	public class CompositeUserPresenceMonitor : IUserPresenceMonitor
	{
		IUserPresenceMonitor[] _monitors = new IUserPresenceMonitor[0];
		IUserPresenceObserver[] _observer = new IUserPresenceObserver[0];

		public int Count => _monitors.Length;

		/// <summary>
		/// False when no monitor has been added.
		/// </summary>
		public bool IsAlive => _monitors.Any(m => m.IsAlive);

		public override string ToString()
		{
			return string.Join("", _monitors.Select(m => Convert.ToString(m) + Environment.NewLine).ToArray());
		}

		public void Add(params IUserPresenceMonitor[] monitors)
		{
			if (monitors == null || monitors.Any(m => m == null))
			{
				throw new ArgumentNullException("monitors");
			}

			foreach (var monitor in monitors)
				monitor.Register(_observer);

			_monitors = _monitors.Concat(monitors).ToArray();
		}

		public void Register(params IUserPresenceObserver[] observers)
		{
			if (observers == null || observers.Any(m => m == null))
			{
				throw new ArgumentNullException("observers");
			}
			foreach (var monitor in _monitors)
				monitor.Register(observers);

			_observer = _observer.Concat(observers).ToArray();
		}

		public IEnumerable<IUserPresence> GetPresence()
		{
			return _monitors.SelectMany(m => m.GetPresence(), (m, p) => p);
		}

		public void Stop()
		{
			foreach (var m in _monitors)
				m.Stop();
		}
	}
}
