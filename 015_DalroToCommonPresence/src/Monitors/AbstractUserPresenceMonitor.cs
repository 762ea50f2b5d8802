namespace DalroTo.Common.Presence.Monitors
{
	using System.Collections.Generic;
    using Observers;

    /// <summary>
    /// Holds the observers and replays the current presence to every observer that registers.
    /// </summary>
    public abstract class AbstractUserPresenceMonitor : IUserPresenceMonitor
	{
		private readonly CompositeUserPresenceObserver
			_myObservers = new CompositeUserPresenceObserver();

        public abstract IEnumerable<IUserPresence> GetPresence();

		protected IUserPresenceObserver Observer => _myObservers;

		public bool IsAlive => _myObservers.IsAlive || (!IsInitialized && !IsStopped);

        public bool IsStopped { get; private set; }

        public bool IsInitialized { get; private set; }


        /// <summary>
        /// Only the observers passed in this call receive the replayed arrivals; presences with a
        /// null identity are skipped.
        /// </summary>
        public void Register(params IUserPresenceObserver[] observers)
		{
			_myObservers.Add(observers);

			/*
			 * Fake arrived events since the underlying monitor
			 * will only deliver arrived events when seeing state changes.
			 * As we just instantiated the observer, he will miss any presences
			 * that only change should they really change.
			 * 
			 * So, the observer may have missed the user.
			 * Until we don't have a general presence cache or the ability
			 * to query users explicitly from the monitor,
			 * we will fake arrived users for every newly registered observer.
			 */
			var presence = GetPresence();
			foreach (var p in presence)
			{
                if (p.Identity != null)
                {
                    foreach (var o in observers)
                    {
                        o.Arrived(p);
                    }
                }
			}

			/*
             * User may have been removed when no observers
             * where present.
             * Thus we have to re-initialize in case we are missing.  
             */
            if (IsInitialized == false)
			{
				// Init runs only once, on the first registration, which is where a subclass may
				// begin reading.
				Init();
			}
		}

		public virtual void Init()
		{
            IsInitialized = true;
		}

		/// <summary>
		/// Marks the monitor as stopped before stopping the observers, so IsAlive cannot fall back
		/// to the "not yet initialized" case.
		/// </summary>
		public virtual void Stop()
		{
            IsStopped = true;
            _myObservers.Stop();
		}
	}
}
