/*
 * Runs the follow-me observer as an app runner. Init finds the presence observer agency and the
 * shared container, then registers itself as a runner. Start resolves a FollowMeObserver and
 * registers it with the agency. Finish reports done once there is no observer or it is no longer
 * alive, and Cancel stops it.
 */
using System;
using DalroTo.Common.Execution;
using DalroTo.Common.Execution.IOC;
using DalroTo.Common.Execution.Plugins;
using DalroTo.Common.Presence;
using DalroTo.PersonalPrinting.FollowMe.Observers;

namespace DalroTo.PersonalPrinting.FollowMe.Plugins
{
	public class FollowMeOutputPlugin : Plugin, IRunner
	{
		IContainer _container;
		IAgency<IUserPresenceObserver> _observerAgency;
		FollowMeObserver _observer;

		protected override void Init (IApp app)
		{
			base.Init (app);

			_observerAgency = app.Require<IAgency<IUserPresenceObserver>> (false);
			_container      = app.RequirePlugin<CompositionPlugin> ().Container;

			app.Require<IAgency<IRunner>> ().Register (this);
		}

		public bool Start ()
		{
			_observer = _container.Compile ().Resolve<FollowMeObserver> ();
			_observerAgency.Register (_observer);
			return true;
		}

		public bool Finish (TimeSpan inTime)
		{
			return _observer == null || !_observer.IsAlive;
		}

		public bool Cancel ()
		{
			if (_observer != null)
				_observer.Stop ();
			return true;
		}
	}
}
