/*
 * Acts as the agency through which presence monitors and observers join one composite presence
 * monitor. Monitors passed to Register or AddMonitor are added to the composite, and observers are
 * registered on it. AddMonitor and AddObserver resolve the given type from the shared container
 * and throw when it resolves to null. As a runner it does nothing at Start, counts as finished
 * when the composite is no longer alive, and stops the composite on Cancel. Its help text is the
 * composite's string form.
 */
using System;
using System.Linq;
using DalroTo.Common.Execution;
using DalroTo.Common.Execution.IOC;
using DalroTo.Common.Execution.Plugins;
using DalroTo.Common.Presence;
using DalroTo.Common.Presence.Monitors;

namespace DalroTo.PersonalPrinting.FollowMe.Plugins
{
	public class PresencePlugin : Plugin, 
		IAgency<IUserPresenceMonitor>, 
		IAgency<IUserPresenceObserver>, 
		IHelpWriter,
		IRunner
	{
		readonly CompositeUserPresenceMonitor _monitors =
			new CompositeUserPresenceMonitor ();

		IContainer _container;
		IAgency<IPlugin> _agency;

		protected override void Init (IApp app)
		{
			base.Init (app);

			app.Require<IAgency<IRunner>>().Register (this);
			app.Require<IAgency<IHelpWriter>> ().Register (this);
			
			_agency = app.Require<IAgency<IPlugin>> (false);

			_container = app.RequirePlugin<CompositionPlugin> ().Container;
		}

		public void AddMonitor (Type monitorType)
		{
			if (monitorType == null)
				throw new ArgumentNullException ("monitorType");
			this.Register (CreateMonitor (monitorType));
		}

		public void Register (params IUserPresenceMonitor [] monitor)
		{
			if (monitor == null)
				throw new ArgumentNullException ("monitor");
			_monitors.Add (monitor);
		}

		public void AddObserver (Type observertype)
		{
			if (observertype == null)
				throw new ArgumentNullException ("observertype");
			this.Register (CreateObserver (observertype));
		}

		public void Register (params IUserPresenceObserver [] observer)
		{
			// Observers are rejected if any entry is null, whereas Register for monitors checks
			// only the array itself.
			if (observer == null || observer.Any (o => o == null))
				throw new ArgumentNullException ("observer");
			_monitors.Register (observer);
		}

		protected virtual IUserPresenceMonitor CreateMonitor (Type monitorType)
		{
			var monitor = _container.Compile().Resolve<IUserPresenceMonitor>(monitorType);
			if (monitor == null)
				throw new InvalidOperationException($"Invalid monitor {monitorType}");
			return monitor;
		}

		protected virtual IUserPresenceObserver CreateObserver (Type observerType)
		{
			var observer = _container.Compile().Resolve<IUserPresenceObserver>(observerType);
			if (observer == null)
				throw new InvalidOperationException($"Invalid observer {observerType}");
			return observer;
		}

		public bool Start ()
		{
			return true;
		}

		public bool Finish (TimeSpan inTime)
		{
			return !_monitors.IsAlive;
		}

		public bool Cancel ()
		{
			_monitors.Stop ();
			return true;
		}

		public void WriteHelp (System.IO.TextWriter writer)
		{
			writer.Write ($"{_monitors}");
			
		}

	}
}
