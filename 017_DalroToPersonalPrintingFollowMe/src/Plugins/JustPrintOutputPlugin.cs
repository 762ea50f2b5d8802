/*
 * Runs a JustPrintObserver as an app runner, optionally in list-only mode. Init registers the list
 * flag, which is set when the option arrives with any non-null value, and registers the plugin as
 * a runner. Start resolves the observer from the shared container, copies the flag onto it and
 * registers it with the observer agency. Finish and Cancel track and stop that one observer.
 */
using System;
using DalroTo.Common.Execution;
using DalroTo.Common.Execution.IOC;
using DalroTo.Common.Execution.Plugins;
using DalroTo.Common.Presence;
using DalroTo.PersonalPrinting.FollowMe.Observers;

namespace DalroTo.PersonalPrinting.FollowMe.Plugins
{
	public class JustPrintOutputPlugin : Plugin , IRunner
	{
		bool _listOnly;
		IAgency<IUserPresenceObserver> _agency;
		IUserPresenceObserver _observer;
		IContainer _container;

		protected override void Init (IApp app)
		{
			base.Init (app);

			_agency = app.Require<IAgency<IUserPresenceObserver>> (false);
			_container = app.RequirePlugin<CompositionPlugin> ().Container;

			app.Require<IAgency<ArgumentOption>> ().Register (new ArgumentOption (this, true, "l", "list", "list print jobs only, do not print", v => _listOnly = v != null));

			app.Require<IAgency<IRunner>> ().Register (this);
		}

		public bool Start ()
		{
			var observer = _container.Compile ().Resolve<JustPrintObserver> ();
			observer.ListOnly = _listOnly;
			_observer = observer;

			_agency.Register (_observer);

			return true;
		}

		public bool Finish (TimeSpan inTime)
		{
			return _observer == null || !_observer.IsAlive;
		}

		public bool Cancel ()
		{
			if (_observer != null) _observer.Stop ();
			return true;
		}
	}
}
