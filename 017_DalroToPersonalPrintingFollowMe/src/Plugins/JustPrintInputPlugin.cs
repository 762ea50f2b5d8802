/*
 * Feeds user identities given as command-line options into presence monitoring for one seat. Init
 * registers the seat-name and identity options, then registers the plugin as a runner and a help
 * writer. Start refuses to run without identities. It then builds a StringUserPresenceMonitor with
 * the container's parser, registers it with the monitor agency and sets each identity on it.
 * Cancel clears the identity, and Finish waits until the monitor is no longer alive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalroTo.Common.Execution;
using DalroTo.Common.Execution.IOC;
using DalroTo.Common.Execution.Plugins;
using DalroTo.Common.Presence;
using DalroTo.Common.Presence.Monitors;
using DalroTo.Common.Presence.Parser;
using DalroTo.Common.Tasks;

namespace DalroTo.PersonalPrinting.FollowMe.Plugins
{
	public class JustPrintInputPlugin : Plugin, IRunner, IHelpWriter
	{
		string _seatname = "JustPrintInputPlugin";
		StringUserPresenceMonitor _monitor;
		IAgency<IUserPresenceMonitor> _monitorAgency;
		IContainer _container;

		readonly List<string> _identities = new List<string> ();
		protected override void Init (IApp app)
		{
			base.Init (app);

			_monitorAgency  = app.Require<IAgency<IUserPresenceMonitor>> (false);
			_container      = app.RequirePlugin<CompositionPlugin> ().Container;

			// Each identity takes the seat name that is current when its option is applied. An
			// identity applied before the seat option therefore gets the default
			// "JustPrintInputPlugin" suffix, and an empty seat name leaves the identity bare.
			app.Require<IAgency<ArgumentOption>> ().Register (new ArgumentOption (this, false, "s", "seatname", "seat name (default " + _seatname + ")", v => _seatname = v),
				new ArgumentOption (this, false, "i", "identity", "user identity", v => _identities.Add (string.IsNullOrEmpty (_seatname) ? v : (v + "@" + _seatname))));
			app.Require<IAgency<IRunner>> ().Register (this);
			app.Require<IAgency<IHelpWriter>> ().Register (this);
		}

		public bool Start ()
		{
			using (var log = Log.Section ("Start")) {
				if (string.IsNullOrEmpty (GetIds ())) {
					log.Write ("NoIdentityProvided");
					throw new InvalidOperationException ("No identity has been provided");
				}

				_container.Compile ().Resolve<ITaskRunner> ();

				var parser = _container.Compile ().Resolve<IPresenceParser> ();

				_monitor = new StringUserPresenceMonitor (_seatname, parser, Log);

				_monitorAgency.Register (_monitor);

				foreach (var i in _identities) {
					_monitor.SetIdentity (i, _seatname);
				}
				return true;
			}
		}

		public bool Finish (TimeSpan inTime)
		{
			return _monitor == null || !_monitor.IsAlive;
		}

		public bool Cancel ()
		{
			using (Log.Section ("Cancel")) {
				if (_monitor != null) {
					_monitor.SetIdentity (null, _seatname);
				}
				return true;
			}
		}


		public void WriteHelp (System.IO.TextWriter writer)
		{
			writer.WriteLine ($"{this} - Identities: {GetIds () ?? "not provided!"}");
		}

		protected string GetIds ()
		{
			// Joins identities with ", ", so ["a@S", "b@S"] gives "a@S, b@S". An empty list yields
			// null, which makes Start throw and makes WriteHelp show "not provided!".
			var ids = _identities.Aggregate (new System.Text.StringBuilder (), (sb, i) => sb.AppendFormat ("{0}{1}", sb.Length == 0 ? "" : ", ", i), sb => sb.ToString ());

			return ids.Length > 0
				? ids
				: null;
		
		}
	}
}
