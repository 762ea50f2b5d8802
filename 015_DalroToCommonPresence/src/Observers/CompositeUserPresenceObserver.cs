/*
 * Forwards each notification to its observers, pruning those that report not alive before every
 * forward, query or stop. The list is locked only while it is changed or copied, so callbacks run
 * on a snapshot outside the lock. The composite counts as alive while any member is alive, or
 * before the first Add as long as it has not been stopped, so a fresh empty composite is not
 * treated as finished.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace DalroTo.Common.Presence.Observers
{
	public class CompositeUserPresenceObserver : IUserPresenceObserver
	{
		public CompositeUserPresenceObserver(params IUserPresenceObserver[] observers)
		{
			MyObservers = new List<IUserPresenceObserver>(observers ?? new IUserPresenceObserver[0]);
		}

		public override string ToString()
		{
			return string.Join("", MyObservers.Select(o => Convert.ToString(o) + Environment.NewLine).ToArray());
		}


		List<IUserPresenceObserver> MyObservers;

		public bool IsAlive => GetAliveObservers().Any() || (!IsInitialized && !IsStopped);

	    public bool IsInitialized { get; private set; }

	    public bool IsStopped { get; private set; }

		public int Count => MyObservers.Count;

		public bool IsPresent(IUserPresence presence)
		{
			return GetAliveObservers().Any(o => o.IsPresent(presence));
		}

		public void Add(params IUserPresenceObserver[] observer)
		{
			if (observer == null || observer.Any(o => o == null))
				{
				throw new ArgumentException("observer");
				}

			lock (MyObservers)
			{
				MyObservers.AddRange(observer);
			}

			// Set even for an empty array, so from then on liveness depends only on the members.
			IsInitialized = true;
		}

		public void Arrived(IUserPresence presence)
		{
			foreach (var observer in GetAliveObservers())
				observer.Arrived(presence);
		}

		public void Gone(IUserPresence presence)
		{
			foreach (var observer in GetAliveObservers())
				observer.Gone(presence);
		}

		public void Stop()
		{
			foreach (var observer in GetAliveObservers())
				observer.Stop();

            // Set after the members are stopped; an empty composite that never had Add called
            // turns dead only here.
            IsStopped = true;
        }

		protected IUserPresenceObserver[] GetAliveObservers()
		{
			lock (MyObservers)
			{
				//Effizienter Hack.
				MyObservers.RemoveAll(o => !o.IsAlive);
				// Dead observers are removed for good, so one that later reports alive again
				// receives nothing.
				return MyObservers.ToArray();
			}
		}
	}
}
