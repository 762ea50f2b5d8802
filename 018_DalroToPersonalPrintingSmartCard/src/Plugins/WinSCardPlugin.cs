/*
 * Registers the smart-card presence monitor, the IService implementation and the WinSCard wrapper
 * in the composition plugin's container, then registers this plugin as a runner. Init must run
 * first because it sets the agency and container fields. Start compiles the container, resolves
 * the monitor and hands it to the presence-monitor agency. Cancel stops that monitor, and Finish
 * reports completion once it is no longer alive.
 */
using System;
using DalroTo.Common.Execution;
using DalroTo.Common.Execution.IOC;
using DalroTo.Common.Execution.Plugins;
using DalroTo.Common.Presence;
using DalroTo.Common.SCard;
using DalroTo.Common.SCard.WinSCard;
using DalroTo.PersonalPrinting.FollowMe.Plugins;
using DalroTo.PersonalPrinting.SmartCard.Presence;
using SimpleInjector;
using SimpleInjector.Diagnostics;

// ReSharper disable once CheckNamespace
namespace DalroTo.PersonalPrinting.SmartCard.Plugins;

/// <summary>
/// Windows only Smart Card support using operating system smart card functions.
/// </summary>
public class WinSCardPlugin : Plugin, IRunner
{

	private IAgency<IUserPresenceMonitor> _monitorAgency = null!;
	private IContainer _container = null!;
	private IUserPresenceMonitor? _monitor;

	protected override void Init(IApp app)
	{
		base.Init(app);

		_monitorAgency = app.Require<IAgency<IUserPresenceMonitor>>();
		_container = app.RequirePlugin<CompositionPlugin>().Container;

		_container.Register<SCardUserPresenceMonitor>();

		_container.Register<IService, Service>();
		_container.Register<IWinSCard, WinSCard>();

		// Marks the transient IService registration so the container's disposable-transient
		// diagnostic is not reported for it.
		Registration? reg = _container.GetRegistration(typeof(IService))?.Registration;
		reg?.SuppressDiagnosticWarning(DiagnosticType.DisposableTransientComponent,
			"Ignore IDisposable warning for IService as long as we dispose all IDisposable by our self in App.cs:Dispose()");

		app.Require<IAgency<IRunner>>().Register(this);
	}

	public bool Cancel()
	{
		_monitor?.Stop();
		return true;
	}

	public bool Finish(TimeSpan inTime)
	{
		// Does not wait on inTime: it returns true at once if Start never ran or the monitor has
		// died.
		return _monitor == null || !_monitor.IsAlive;
	}

	public bool Start()
	{
		// Resolving through the container supplies the monitor's IService, parser and log from the
		// registrations made in Init.
		_monitor = _container.Compile()
			.Resolve<SCardUserPresenceMonitor>();
		_monitorAgency.Register(_monitor);
		return true;
	}
}
