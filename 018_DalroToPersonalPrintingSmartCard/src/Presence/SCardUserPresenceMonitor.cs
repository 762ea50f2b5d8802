using System;
using System.Threading;
using DalroTo.Common.Logging;
using DalroTo.Common.Presence.Monitors;
using DalroTo.Common.Presence.Parser;
using DalroTo.Common.SCard;

namespace DalroTo.PersonalPrinting.SmartCard.Presence;

public class SCardUserPresenceMonitor : StringUserPresenceMonitor
{
	private readonly ConvenientLogger _log;

	private IService? _service;

	/// <summary>
	/// The monitor is created in a second stage, e.g. after it
	/// was registered in an IOC. In order to avoid early and
	/// risky initialization, the actual init happens in the
	/// Init() function and not in the c'tor.
	/// </summary>
	public SCardUserPresenceMonitor(IService service, IPresenceParser parser, ILog log)
			: base("scard", parser, log)
	{
		_log = ConvenientLogger.CreateFor<SCardUserPresenceMonitor>(log, this);
		_service = service;
	}

	public override void Init()
	{
		// make sure that c'tor construction must have happened before
		IService? service = Interlocked.Exchange(ref _service, null);
		if (service == null)
			throw new InvalidOperationException("Null service - it has either not been set at all or Init() has been called second time.");

		// Base monitor is initialised before the service can deliver reader events to the
		// observer.
		base.Init();
		service.Init();
		service.Register(new SCardStringObserver(this, _log));
	}
}
