/*
 * Feeds presence events from text sources into the application. Init registers a repeatable
 * -I/--presence-input option that collects paths and registers the plugin as a runner. Start makes
 * one TextUserPresenceMonitor per path, using standard input for '-' or a blank value at most once
 * and skipping files that fail to open. It then registers one composite monitor that holds them
 * all. Cancel stops that composite, and Finish reports done once it is no longer alive or was
 * never created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DalroTo.Common.Execution;
using DalroTo.Common.Execution.Plugins;
using DalroTo.Common.Presence;
using DalroTo.Common.Presence.Monitors;
using DalroTo.Common.Presence.Parser;

namespace DalroTo.PersonalPrinting.FollowMe.Plugins
{
	public class TextInputPlugin : Plugin, IRunner
	{
		private readonly List<string> _presenceInputPaths = new List<string>();

		private IAgency<IUserPresenceMonitor> _agency;

		private CompositeUserPresenceMonitor _monitor;

		private Common.Execution.IOC.IContainer _container;

		protected override void Init(IApp app)
		{
			// Cleared so a repeated Init starts with no paths collected.
			this._presenceInputPaths.Clear();
			base.Init(app);
			app.Require<IAgency<ArgumentOption>>(false).Register(new ArgumentOption[]
			{
				new ArgumentOption(this, false, "I", "presence-input", "The file to read text presence input from, can be specified multiple times, '-' for stdin.", delegate(string v)
				{
					this._presenceInputPaths.Add(v);
				})
			});
			this._agency = app.Require<IAgency<IUserPresenceMonitor>>(false);
			this._container = app.RequirePlugin<CompositionPlugin>().Container;
			app.Require<IAgency<IRunner>>(false).Register(new IRunner[] { this });
		}

		public bool Cancel()
		{
			if (this._monitor != null)
			{
				this._monitor.Stop();
			}
			return true;
		}

		public bool Finish(TimeSpan inTime)
		{
			return this._monitor == null || !this._monitor.IsAlive;
		}

		public bool Start()
		{
			using (Common.Logging.ConvenientLogger convenientLogger = base.Log.Section("Start"))
			{
				this._monitor = new CompositeUserPresenceMonitor();
				bool flag = false;
				foreach (string text in this._presenceInputPaths.ToArray())
				{
					string name = text;
					TextReader reader;
					if ("-".Equals(text) || string.IsNullOrWhiteSpace(text))
					{
						// Only the first stdin entry is used; for example, '-I - -I -' creates a
						// single stdin monitor.
						if (flag)
						{
							continue;
						}
						flag = true;
						reader = Console.In;
						name = "stdin";
					}
					else
					{
						try
						{
							reader = File.OpenText(text);
						}
						catch (Exception value)
						{
							convenientLogger.Write("FileOpen.Error", new
							{
								File = text,
								Error = value
							});
							// A failed open is logged and only that path is skipped; the remaining
							// paths still get monitors.
							continue;
						}
					}
					// The container is compiled again for each source, so every monitor resolves
					// its own runner and parser.
					Common.Tasks.ITaskRunner runner = this._container.Compile().Resolve<Common.Tasks.ITaskRunner>();
					IPresenceParser parser = this._container.Compile().Resolve<IPresenceParser>();
					TextUserPresenceMonitor item = new TextUserPresenceMonitor(reader, name, parser, runner, base.Log);
					this._monitor.Add(new IUserPresenceMonitor[] { item });
				}
				// Registered even when no source opened, in which case the composite is empty.
				this._agency.Register(new IUserPresenceMonitor[] { this._monitor });
				return true;
			}
		}
	}
}
