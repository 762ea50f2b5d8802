/*
 * Writes presence events as text to files or the console. TextOutputPlugin registers a repeatable
 * -O/--presence-output option and registers itself as a runner. Start wraps each target in a
 * TextUserPresenceObserver, with standard output for '-' or blank and standard error for '!', each
 * used at most once, and registers one composite observer that holds them. File targets go through
 * TextWriterExtended, which rewrites the file on every WriteLine(string), so the file shows only
 * the latest line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DalroTo.Common.Execution;
using DalroTo.Common.Execution.Plugins;
using DalroTo.Common.Presence;
using DalroTo.Common.Presence.Observers;

namespace DalroTo.PersonalPrinting.FollowMe.Plugins
{
	/// <summary>
	/// Extension to reset file context
	/// </summary>
	public class TextWriterExtended : TextWriter
	{
        readonly string _path;
        private readonly Common.Logging.ConvenientLogger _log;
        public TextWriterExtended(string path)
        {
            _path = path;
            _log = Common.Logging.ConvenientLogger.CreateFor<TextWriterExtended>(this);
        }

        /// <summary>
        /// Each call opens a new StreamWriter, which overwrites the file, so after a successful
        /// call the file holds just this line; any exception is logged with the content and not
        /// rethrown.
        /// </summary>
        override public void WriteLine(string strContent)
        {
            try
            {
                StreamWriter file = new StreamWriter(_path);
                file.WriteLine(strContent);
                file.Close();
            } catch (Exception e)
            {
                _log.Section("WriteLine").Write("WriteLine exception in TextWriterExtended", new
                {
                    StringContent = strContent,
                    Exception = e
                });
            }
        }
        public override Encoding Encoding { get; }
        /// <summary>
        /// Single-character writes are discarded, so any output the base class routes through
        /// Write(char) never reaches the file; only WriteLine(string) writes.
        /// </summary>
        public override void Write(char value) { }
    }
	public class TextOutputPlugin : Plugin, IRunner
    {
        private readonly List<string> _presenceOutputPaths = new List<string>();

        private IAgency<IUserPresenceObserver> _agency;

		private Common.Execution.IOC.IContainer _container;

		private CompositeUserPresenceObserver _observer;

		protected override void Init(IApp app)
		{
			base.Init(app);
			app.Require<IAgency<ArgumentOption>>(false).Register(new ArgumentOption[]
			{
				new ArgumentOption(this, false, "O", "presence-output", "The file to write text presence output to, can be specified multiple times, '-' for stdout, '!' for stderr.", delegate(string v)
				{
					this._presenceOutputPaths.Add(v);
				})
			});
			this._agency = app.Require<IAgency<IUserPresenceObserver>>(false);
			this._container = app.RequirePlugin<CompositionPlugin>().Container;
			app.Require<IAgency<IRunner>>(false).Register(new IRunner[] { this });
		}

		/// <summary>
		/// Stops the composite observer if Start has created it; it always reports success.
		/// </summary>
		public bool Cancel()
		{
			if (this._observer != null)
			{
				this._observer.Stop();
			}
			return true;
		}

		public bool Finish(TimeSpan inTime)
		{
			// True when Start never ran or the composite has stopped being alive.
			return this._observer == null || !this._observer.IsAlive;
		}

		public bool Start()
		{
			using (Common.Logging.ConvenientLogger convenientLogger = base.Log.Section("Start"))
			{
				// Starts empty and gets one text observer per usable target in the loop below.
				this._observer = new CompositeUserPresenceObserver(Array.Empty<IUserPresenceObserver>());
				// flag guards stderr and flag2 guards stdout, so each console stream is attached
				// at most once, for example when '-O - -O -' is given.
				bool flag = false, flag2 = false;
				foreach (string text in this._presenceOutputPaths.ToArray())
				{
					TextWriter textWriter;
					if ("-".Equals(text) || string.IsNullOrWhiteSpace(text))
					{
						if (flag2)
						{
							continue;
						}
						flag2 = true;
						textWriter = Console.Out;
					}
					else if ("!".Equals(text))
					{
						if (flag)
						{
							continue;
						}
						flag = true;
						textWriter = Console.Error;
					}
					else
					{
						// TextWriterExtended's constructor only stores the path and does not open
						// the file; file errors are handled in its WriteLine.
						try
						{
							textWriter = new TextWriterExtended(text);
						}
						catch (Exception value)
						{
							convenientLogger.Write("FileAppend.Error", new
							{
								File = text,
								Error = value
							});
							continue;
						}
					}
					TextUserPresenceObserver item = new TextUserPresenceObserver(textWriter);
					this._observer.Add(new IUserPresenceObserver[] { item });
				}
				// Registered even when the option was never given, as an empty composite.
				this._agency.Register(new IUserPresenceObserver[] { this._observer });
				return true;
			}
		}
	}
}
