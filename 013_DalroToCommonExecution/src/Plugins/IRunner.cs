/*
 * Plugins that build up an app. Each Plugin binds to one app through Extend, then in Init takes
 * services from that app and registers itself with agencies. RacePlugin is the main agency: it
 * keeps configurables, runners, interceptors and help writers and moves them through configure,
 * start, cancel and help stages, and a participant registered late is brought up to the current
 * stage when it registers. Interceptors wrap those stages in nested chains; HelpPlugin uses them
 * to block starting when help is wanted or a stage failed. OptionsPlugin parses command-line
 * options that other plugins contribute, LogPlugin builds the log filter chain, and PluginPlugin
 * subclasses load more plugins by type name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DalroTo.Common.Config;

namespace DalroTo.Common.Execution.Plugins
{
	/// <summary>
	/// Records each item that fails in a stage. Once help is wanted, it refuses start and
	/// configure, then prints the collected errors and each writer's help text.
	/// </summary>
	public class HelpPlugin : Plugin, IRunInterceptor
	{
		private readonly StringBuilder _errors = new StringBuilder();

		private bool _shouldShowHelp;
		/// <summary>
		/// True when the help flag was given or when _errors holds any failure.
		/// </summary>
		public bool ShouldShowHelp
		{
			get
			{
				return _shouldShowHelp || _errors.Length > 0;
			}
			set
			{
				_shouldShowHelp = value;
			}
		}

		/// <summary>
		/// Defaults to standard error; help and error text are written here.
		/// </summary>
		public TextWriter Output { get; set; } = Console.Error;

		protected override void Init(IApp app)
		{
			base.Init(app);

			var _interceptorsAgency = app.Require<IAgency<IRunInterceptor>>(false);
			_interceptorsAgency.Register(this);

			// This agency is requested with true and used through a null-conditional, so if it is
			// null only the help option is skipped. The interceptor agency above gets no such
			// check.
			var options = app.Require<IAgency<ArgumentOption>>(true);

			// A boolean option: a non-null value means -h or --help was present, which turns help
			// on.
			var helpOpt = new ArgumentOption(this, true, "h", "help", "show this message and exit", v => ShouldShowHelp = v != null);

			options?.Register(helpOpt);
		}

		public bool InterceptStart(IRunner[] runners, Func<IRunner[], bool> call)
		{
			return Intercept(runners, call, "Start", true);
		}

		public bool InterceptConfigure(IConfigurable[] runners, Func<IConfigurable[], bool> call)
		{
			return Intercept(runners, call, "Configure", true);
		}

		public bool InterceptCancel(IRunner[] runners, Func<IRunner[], bool> call)
		{
			return Intercept(runners, call, "Cancel", false);
		}

		public bool InterceptHelp(IHelpWriter[] runners, Func<IHelpWriter[], bool> call)
		{
			using (var log = Log.Section(nameof(InterceptHelp)))
			{
				log.Write("ShouldShowHelp", ShouldShowHelp);

				// Returning false without calling the chain skips the inner interceptors and
				// RacePlugin's own writer when help is not wanted.
				if (!ShouldShowHelp)
				{
					return false;
				}

				var errormessage = _errors.ToString();
				// Clearing the buffer means the same errors are printed at most once, even if help
				// is written again.
				_errors.Clear();

				if (!string.IsNullOrEmpty(errormessage))
				{
					this.Output.WriteLine("Errors encountered:");
					this.Output.Write(errormessage);
				}

				// Each writer prints straight to Output. The rest of the chain, which ends in
				// RacePlugin's WriteHelp, then gets the same writers.
				foreach (var participant in runners)
				{
					log.Write("Runner", participant);
					participant.WriteHelp(this.Output);
				}
				return call(runners);
			}
		}

		/// <summary>
		/// Calls the rest of the chain one item at a time so a failure can name its item. The first
		/// false is recorded and stops the loop, and later items are not called; an exception is
		/// recorded and rethrown. Example: with runners A and B, if the chain returns false for A,
		/// "Failed to Start A" is recorded, B is never started, and ShouldShowHelp turns true.
		/// </summary>
		protected bool Intercept<T>(T[] items, Func<T[], bool> call, string action, bool failOnHelp)
		{
			using(var log = Log.Section($"{nameof(Intercept)}.{action}.{typeof(T).Name}"))
			{
				// failOnHelp is false only for Cancel, so runners are still cancelled while Start
				// and Configure are refused.
				if (ShouldShowHelp && failOnHelp)
				{
					return false;
				}

				foreach (var item in items)
				{
					try
					{
						if (!call(new[] { item }))
						{
							log.Write("Error", new { item });
							_errors.AppendLine($"Failed to {action} {item}");
							return false;
						}
					}
					catch (Exception e)
					{
						log.Write("Error", new { item, e });
						_errors.AppendLine($"Failed to {action} {item}, Error: {e}");
						throw;
					}
				}

				return true;
			}
		}
	}

	/// <summary>
	/// Offers a SimpleInjectorCompositor built over the app.
	/// </summary>
	public class InjectorPlugin : Plugin, IFactoryService
	{
		private IOC.ICompositor _compositor;

		protected override void Init(IApp app)
		{
			base.Init(app);

			_compositor = new IOC.SimpleInjectorCompositor(app);
		}

		public IEnumerable<object> Provide(Type serviceType)
		{
			// IsInstanceOfType matches ICompositor, object and any other type the compositor
			// implements. Before Init runs, _compositor is null and nothing is yielded.
			if (serviceType.IsInstanceOfType(_compositor))
			{
				yield return _compositor;
			}
		}
	}

	/// <summary>
	/// Builds the app's log pipeline, adds the -q, -d and --independent-log-configuration switches,
	/// and hands out logs tied to its configuration.
	/// </summary>
	public class LogPlugin : Plugin, IFactoryService, IConfigurable, IAgency<Common.Logging.ILog>
	{
		private bool _independent;
		private Execution.Logging.ProxyLogConfiguration _logConfiguration;
		private Execution.Logging.MutableDumpLogFilter _dumpLogFilter;

		protected override void Init(IApp app)
		{
			base.Init(app);

			// When -d is given, debug copies go to the console error log.
			var debugFilter = new Execution.Logging.DebuggingLogFilter()
			{
				Log = Common.Logging.Implementation.Logs.TextLog.ConsoleErrorLog,
			};

			var stampFilter = new Execution.Logging.SequenceStampingLogFilter()
			{

			};

			var silenceFilter = new Execution.Logging.SilencingLogFilter();

			// Events written while there is no target log are queued here and replayed later;
			// Configure decides when queuing stops.
			_dumpLogFilter = new Execution.Logging.MutableDumpLogFilter(new Common.Logging.Implementation.Logs.QueueLog(new Common.Logging.Implementation.Serialization.SimpleFix()));

			_logConfiguration = new Execution.Logging.ProxyLogConfiguration();
			// All four filters are placed on the proxy's current destination, which Configure may
			// later switch to the shared Regular configuration.
			_logConfiguration.RegisterFilters(debugFilter, silenceFilter, stampFilter, _dumpLogFilter);

			var options = app.Require<IAgency<ArgumentOption>>(false);

			// The option actions run when OptionsPlugin parses the arguments, not when they are
			// registered.
			options.Register(
				new ArgumentOption(this, true, "q", "quiet", "disable logging", v => silenceFilter.Silence = v != null),
				new ArgumentOption(this, true, "d", "debug", "log to error console", v => debugFilter.Debug = v != null),
				new ArgumentOption(this, true, null, "independent-log-configuration", "Instead of sharing LogConfiguration.Regular default static instance, create new own independent instance", v => _independent = v != null)
			);

			var configureAgency = app.Require<IAgency<IConfigurable>>(false);
			configureAgency.Register(this);
		}

		public void Configure()
		{
			using (Log.Section(nameof(Configure)))
			{
				// With --independent-log-configuration, the proxy keeps its private configuration
				// and the dump filter stays enabled.
				if (_independent)
				{
					return;
				}

				// Copies this plugin's filter and target into the shared Regular configuration,
				// then points the proxy at it. The reference check stops a second Configure from
				// registering them again.
				if (_logConfiguration.Destination != Common.Logging.Implementation.Configuration.LogConfiguration.Regular)
				{
					Common.Logging.Implementation.Configuration.LogConfiguration.Regular.RegisterFilters(_logConfiguration.Filter);
					Common.Logging.Implementation.Configuration.LogConfiguration.Regular.RegisterLogs(_logConfiguration.Target);

					_logConfiguration.Destination = Common.Logging.Implementation.Configuration.LogConfiguration.Regular;
				}

				// With queuing off, every later write takes the replay branch of
				// MutableDumpLogFilter.
				_dumpLogFilter.Disable = true;
			}
		}

		public IEnumerable<object> Provide(Type serviceType)
		{
			// IsAssignableFrom matches ILog and its base types, such as object. Each request
			// yields a new ConfiguredLog built over the proxy rather than over its current
			// destination.
			if (serviceType.IsAssignableFrom(typeof(Common.Logging.ILog)))
			{
				yield return new Common.Logging.Implementation.Logs.ConfiguredLog(_logConfiguration);
			}
		}

		/// <summary>
		/// Logs registered by other plugins go to whatever configuration the proxy points at right
		/// now.
		/// </summary>
		public void Register(params Common.Logging.ILog[] participant)
		{
			_logConfiguration.RegisterLogs(participant);
		}
	}

	/// <summary>
	/// Gathers ArgumentOptions into an NDesk OptionSet, parses the tracked remaining arguments
	/// during configure, and writes the option descriptions as help.
	/// </summary>
	public class OptionsPlugin : Plugin, IAgency<ArgumentOption>, IConfigurable, IHelpWriter
	{
		private readonly NDesk.Options.OptionSet _opts = new NDesk.Options.OptionSet();

		private IArgsTracker _args;

		/// <summary>
		/// Once this is set, any option registered later triggers another parse so its action still
		/// sees the arguments.
		/// </summary>
		private bool _configured;

		protected override void Init(IApp app)
		{
			base.Init(app);

			_args = app.Require<IArgsTracker>(false);

			var configureAgency = app.Require<IAgency<IConfigurable>>(false);
			configureAgency.Register(this);

			var writeHelpAgency = app.Require<IAgency<IHelpWriter>>(false);
			writeHelpAgency.Register(this);
		}

		public void Register(params ArgumentOption[] participant)
		{
			using (Log.Section(nameof(Register)))
			{
				foreach (var p in participant)
				{
					AddOption(_opts, p);
				}

				// A new parse sees only what earlier parses left in RemainingArgs, so arguments
				// already consumed are gone.
				if (_configured)
				{
					Configure();
				}
			}
		}

		public void Configure()
		{
			using(var log = Log.Section(nameof(Configure)))
			{
				_configured = true;

				// _configured is already set, so with no args tracker every later registration
				// also ends up here.
				if (_args == null)
				{
					log.Write("CommandLineArgsNull", "Try adding the ArgsPlugin");
					return;
				}

				var cmdargs = _args.RemainingArgs;

				log.Write("ArgsBeforeProcessing", cmdargs);

				// Parse runs the action of each matching option and returns the arguments it did
				// not recognise. Those replace RemainingArgs for the next consumer.
				cmdargs = _opts.Parse(cmdargs).ToArray();

				_args.RemainingArgs = cmdargs;

				log.Write("ArgsAfterProcessing", cmdargs);
			}
		}

		/// <summary>
		/// Builds the NDesk prototype: short and long names joined by "|", with "=" added when the
		/// option takes a value. Example: "p" and "plugin" as a value option give "p|plugin="; "h"
		/// and "help" as a boolean give "h|help".
		/// </summary>
		private void AddOption(NDesk.Options.OptionSet set, ArgumentOption option)
		{
			using(var log = Log.Section(nameof(AddOption)))
			{
				var delimiter = new StringBuilder();

				if (!string.IsNullOrEmpty(option.ShortName))
				{
					delimiter.Append(option.ShortName);
				}

				if (!string.IsNullOrEmpty(option.FullName))
				{
					if (delimiter.Length > 0)
					{
						delimiter.Append("|");
					}

					delimiter.Append(option.FullName);
				}

				if (!option.Boolean)
				{
					delimiter.Append("=");
				}

				set.Add(delimiter.ToString(), option.Description, option.Action);
			}
		}

		public void WriteHelp(TextWriter wrt)
		{
			wrt.WriteLine("Options:");
			_opts.WriteOptionDescriptions(wrt);
		}
	}

	/// <summary>
	/// Base for all plugins. It binds to at most one app and logs to the shared queue log until
	/// Init switches it to the app's log.
	/// </summary>
	public abstract class Plugin : Execution.IPlugin
	{
		private IApp _app;
		private Common.Logging.ILog _applog;
		protected Common.Logging.ILog AppLog
		{
			get
			{
				return _applog;
			}
			set
			{
				Log.Write(nameof(AppLog) + ".set", value);
				// A null app log falls back to the shared QueueLog instance. The logger is rebuilt
				// so later Log calls go to the new log.
				_applog = value ?? Common.Logging.Implementation.Logs.QueueLog.Instance;
				Log = Common.Logging.ConvenientLogger.Create(_applog, this.GetType());
			}
		}
		protected Common.Logging.ConvenientLogger Log { get; private set; }

		protected Plugin()
		{
			Log = Common.Logging.ConvenientLogger.Create(Common.Logging.Implementation.Logs.QueueLog.Instance, this.GetType());
		}

		public void Extend(IApp app)
		{
			using (var log = Log.Section(nameof(Extend)))
			{
				if (app == null)
				{
					log.Write("ArgumentNull", nameof(app));
					throw new ArgumentNullException(nameof(app));
				}

				// Extending the same app again does nothing, so Init never runs twice; a different
				// app is refused.
				if (_app == app)
				{
					log.Write("ExtendsSameApp", _app);
					return;
				}

				if (_app != null)
				{
					log.Write("AlreadyExtends", _app);
					throw new InvalidOperationException($"Plugin already extends {_app}");
				}

				log.Write("AcceptingApp");
				// _app is set before Init because the base Init reads it. If Init throws, _app
				// stays set, so a later Extend with the same app returns early without running
				// Init again.
				_app = app;

				try
				{
					log.Write("Init");
					Init(app);
				}
				catch (Exception e)
				{
					log.Write("Error", new { e });
					throw;
				}
			}
		}

		protected virtual void Init(IApp app)
		{
			using (Log.Section(nameof(Init)))
			{
				// Subclasses call base.Init first, so AppLog and Log point at the app's log before
				// their own setup.
				AppLog = _app.GetLog();
			}
		}
	}

	/// <summary>
	/// Takes plugin type names from repeated -p or --plugin arguments.
	/// </summary>
	public class ArgsPluginPlugin : PluginPlugin
	{
		private readonly List<string> _plugins = new List<string>();

		protected override void Init(IApp app)
		{
			base.Init(app);

			var options = app.Require<IAgency<ArgumentOption>>(false);

			options.Register(
				new ArgumentOption(this, false, "p", "plugin", "plugin type name, multiple args accepted.", v => _plugins.Add(v))
			);
		}

		/// <summary>
		/// Returns the live list, which is filled when the options are parsed.
		/// </summary>
		protected override IEnumerable<string> GetPluginTypes()
		{
			return _plugins;
		}
	}

	public class ConfigPluginPlugin : PluginPlugin
	{
		private Config.IConfigService _configSvc;

		protected override void Init(IApp app)
		{
			base.Init(app);

			_configSvc = app.Require<Config.IConfigService>(false);
		}

		protected override IEnumerable<string> GetPluginTypes()
		{
			// A missing "plugins" section throws, so configure fails when no plugins are listed.
			var types = _configSvc.Load<TypeConfigCollection>("plugins");

			if (types == null)
			{
				throw new InvalidOperationException("No plugins are configured => doing nothing. Configure some plugins and have a great day!");
			}

			return types;
		}
	}

	/// <summary>
	/// Resolves each type name, creates it as an IPlugin and registers it with the plugin agency. A
	/// name that cannot be resolved or created throws InvalidOperationException, and plugins
	/// registered before it stay registered.
	/// </summary>
	public abstract class PluginPlugin : Plugin, IConfigurable
	{
		private ITypeResolver _resolver;
		private ITypeActivator _activator;
		private IAgency<Execution.IPlugin> _agency;

		protected abstract IEnumerable<string> GetPluginTypes();

		protected override void Init(IApp app)
		{
			base.Init(app);

			_resolver = app.Require<ITypeResolver>(false);
			_activator = app.Require<ITypeActivator>(false);
			_agency = app.Require<IAgency<IPlugin>>(false);

			var configureagency = app.Require<IAgency<IConfigurable>>(false);
			configureagency.Register(this);
		}

		public void Configure()
		{
			foreach (var typename in GetPluginTypes())
			{
				var type = _resolver.Resolve(typename);

				if (type == null)
				{
					throw new InvalidOperationException($"Could not resolve plugin type {typename}");
				}

				var plugin = _activator.Activate<IPlugin>(type);

				if (plugin == null)
				{
					throw new InvalidOperationException($"Could not create plugin {typename}");
				}

				_agency.Register(new[] { plugin });
			}
		}
	}

	/// <summary>
	/// A base runner whose StopEvent is set while idle and reset while running. Start runs OnStart
	/// under a lock and, unless Asynchronous is on, marks the runner stopped at once; asynchronous
	/// subclasses call SignalStopped themselves.
	/// </summary>
	public abstract class RunnerPlugin : Plugin, IRunner
	{
		public Exception Error
		{
			get;
			set;
		}

		private readonly object StartLockObject = new object();
		/// <summary>
		/// Starts out set, meaning not running; Dispose sets it to null.
		/// </summary>
		private ManualResetEventSlim StopEvent = new ManualResetEventSlim(true);

		private int disposecalled;

		protected bool Asynchronous
		{
			get;
			set;
		} = false;

		public WaitHandle StopWaitHandle
		{
			get
			{
				// After Dispose the event is null, and CheckDisposed throws rather than letting
				// null be returned.
				WaitHandle stophandle = StopEvent?.WaitHandle;

				if (stophandle == null)
				{
					CheckDisposed();
				}

				return stophandle;
			}
		}

		protected override void Init(IApp app)
		{
			using (Log.Section(nameof(Init)))
			{
				base.Init(app);

				var agency = app.Require<IAgency<IRunner>>(false);
				agency.Register(this);
			}
		}

		public bool Start()
		{
			using (var log = Log.Section(nameof(Start)))
			{
				CheckDisposed();

				lock (StartLockObject)
				{
					// A zero-timeout wait tests whether the runner is idle. A runner that is
					// already running returns false instead of starting twice.
					if (StopWaitHandle.WaitOne(0))
					{
						log.Write("Starting");

						StopEvent.Reset();
						try
						{
							OnStart();
						}
						catch
						{
							// Restores the idle state so a runner whose OnStart failed can be
							// started again.
							StopEvent.Set();
							throw;
						}

						log.Write("Asynchronous", Asynchronous);
						if (!Asynchronous)
						{
							SignalStopped();
						}

						return true;
					}
					else
					{
						return false;
					}
				}
			}
		}

		public bool Finish(TimeSpan inTime)
		{
			// True if the runner is idle, or becomes idle, within inTime.
			return StopEvent.Wait(inTime);
		}

		public bool Cancel()
		{
			using (Log.Section(nameof(Cancel)))
			{
				CheckDisposed();

				// Only calls OnStop. The runner counts as stopped only once StopEvent is set,
				// either by SignalStopped or when a synchronous Start completes.
				OnStop();
				return true;
			}
		}

		protected void SignalStopped()
		{
			using (var log = Log.Section(nameof(SignalStopped)))
			{
				CheckDisposed();

				lock (StartLockObject)
				{
					log.Write("StopEvent");
					StopEvent.Set();
				}
			}
		}

		protected virtual void OnStart()
		{

		}

		protected virtual void OnStop()
		{

		}

		protected void CheckDisposed()
		{
			if (disposecalled > 0)
			{
				throw new ObjectDisposedException(GetType().Name);
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			// The interlocked counter lets only the first Dispose call release the event, even
			// when calls race.
			if(Interlocked.Increment(ref disposecalled) == 1)
			{
				if (disposing)
				{
					var evt = StopEvent;

					if (evt != null)
					{
						// Set event, so that any outstanding waiters are not blocked
						// Dispose of the event object

						evt.Set();
						evt.Dispose();
						StopEvent = null;
					}
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}
	}

	/// <summary>
	/// The main agency and runner. It remembers every participant it is given and, on Start, moves
	/// through the Configure, Start and Running stages; the Cancel and Fail stages stop any further
	/// configuring or starting.
	/// </summary>
	public class RacePlugin : Plugin, IRunner, IAgency<IRunner>, IAgency<IConfigurable>, IAgency<IRunInterceptor>, IAgency<IHelpWriter>
	{
		private readonly List<IRunner> _runners = new List<IRunner>();
		private readonly List<IConfigurable> _configurables = new List<IConfigurable>();
		private readonly List<IHelpWriter> _helpwriters = new List<IHelpWriter>();

		/// <summary>
		/// Each chain starts as the plain loop over participants. Every added interceptor wraps the
		/// previous chain, so the one added last runs first.
		/// </summary>
		private Func<IRunner[], bool> _startChain;
		private Func<IRunner[], bool> _cancelChain;
		private Func<IConfigurable[], bool> _configureChain;
		private Func<IHelpWriter[], bool> _helpChain;

		/// <summary>
		/// Stages are compared by order: OK &lt; Configure &lt; Start &lt; Running &lt; Cancel &lt;
		/// Fail.
		/// </summary>
		private enum Stage
		{
			OK,

			Configure,
			Start,
			Running,

			Cancel,

			Fail
		}

		private Stage _stage;

		public RacePlugin()
		{
			_startChain = StartParticipants;
			_cancelChain = CancelParticipants;
			_configureChain = ConfigureParticipants;
			_helpChain = WriteHelp;
		}

		public void Register(params IRunInterceptor[] participant)
		{
			foreach (var p in participant)
			{
				AddInterceptor(p);
			}
		}

		public void AddInterceptor(IRunInterceptor interceptor)
		{
			var start = _startChain;
			// The current chain is captured in a local so the new lambda calls the old chain
			// rather than itself.
			_startChain = runners => interceptor.InterceptStart(runners, start);

			var cancel = _cancelChain;
			_cancelChain = runners => interceptor.InterceptCancel(runners, cancel);

			var configure = _configureChain;
			_configureChain = runners => interceptor.InterceptConfigure(runners, configure);

			var help = _helpChain;
			_helpChain = runners => interceptor.InterceptHelp(runners, help);
		}

		public void Register(params IConfigurable[] participant)
		{
			_configurables.AddRange(participant);
			// A participant registered once configuring has begun is configured at once. One
			// registered earlier is skipped here and picked up from the list by Start.
			DoConfigure(participant);
		}

		public void Register(params IRunner[] runners)
		{
			_runners.AddRange(runners);

			// A runner registered during Start or Running is started at once. One registered after
			// a cancel or failure is cancelled at once.
			DoStart(runners);
			DoCancel(runners);
		}

		public void Register(params IHelpWriter[] participant)
		{
			_helpwriters.AddRange(participant);
			DoHelp(participant);
		}

		private void DoConfigure(IConfigurable[] participant)
		{
			// Example: in stage OK nothing runs; in Configure, Start or Running the chain runs;
			// from Cancel on it is skipped.
			if(_stage < Stage.Configure)
			{
				return;
			}

			if(_stage >= Stage.Cancel)
			{
				return;
			}

			try
			{
				// A false result or an exception from the chain sets the stage to Fail instead of
				// being passed on.
				if(!_configureChain(participant))
				{
					_stage = Stage.Fail;
				}
			}
			catch
			{
				_stage = Stage.Fail;
			}
		}

		private void DoStart(IRunner[] participant)
		{
			if (_stage < Stage.Start)
			{
				return;
			}

			if (_stage >= Stage.Cancel)
			{
				return;
			}

			try
			{
				if (!_startChain(participant))
				{
					_stage = Stage.Fail;
				}
			}
			catch
			{
				_stage = Stage.Fail;
			}
		}

		private void DoCancel(IRunner[] participant)
		{
			// Runs in both Cancel and Fail, so a failed start also cancels every runner.
			if (_stage < Stage.Cancel)
			{
				return;
			}

			try
			{
				if (!_cancelChain(participant))
				{
					_stage = Stage.Fail;
				}
			}
			catch
			{
				_stage = Stage.Fail;
			}
		}

		private void DoHelp(IHelpWriter[] participant)
		{
			// Help is written only after a failure. That includes HelpPlugin refusing to start
			// because help was asked for.
			if (_stage != Stage.Fail)
			{
				//not ready for help yet
				return;
			}

			_helpChain(participant);
		}

		public bool Start()
		{
			// Only a new or finished race starts. Later calls return true and do nothing, even
			// after a failure.
			if (_stage > Stage.OK)
			{
				//already started, or failed / cancelled

				return true;
			}

			try
			{
				if(_stage == Stage.OK)
				{
					_stage = Stage.Configure;
				}

				DoConfigure(_configurables.ToArray());

				// Moves on only if configuring did not fail; in Fail, DoStart returns at once.
				if (_stage == Stage.Configure)
				{
					_stage = Stage.Start;
				}

				DoStart(_runners.ToArray());

				if (_stage == Stage.Start)
				{
					_stage = Stage.Running;
				}

				// Example: a configurable throws, the stage becomes Fail, starting is skipped,
				// this returns false, and the finally block cancels every runner.
				return _stage == Stage.Running;
			}
			catch
			{
				_stage = Stage.Fail;
				throw;
			}
			finally
			{
				// Runs after every Start attempt, but cancels only when the stage is Cancel or
				// Fail.
				DoCancel(_runners.ToArray());
			}
		}

		protected virtual bool ConfigureParticipants(IConfigurable[] participants)
		{
			using(var log = Log.Section(nameof(ConfigureParticipants)))
			{
				foreach (IConfigurable participant in participants)
				{
					log.Write("Configure", participant);
					participant.Configure();
				}

				return true;
			}
		}

		protected virtual bool StartParticipants(IRunner[] participants)
		{
			using (var log = Log.Section(nameof(StartParticipants)))
			{
				foreach (IRunner participant in participants)
				{
					log.Write("Start", participant);
					participant.Start();
				}

				return true;
			}
		}

		protected virtual bool CancelParticipants(IRunner[] participants)
		{
			using (var log = Log.Section(nameof(CancelParticipants)))
			{
				foreach (IRunner participant in participants)
				{
					log.Write("Cancel", participant);
					participant.Cancel();
				}

				return true;
			}
		}

		private bool WriteHelp(IHelpWriter[] participants)
		{
			using (var log = Log.Section(nameof(WriteHelp)))
			{
				// Help text is collected into a string and logged, not printed. The method returns
				// false when no writer produced any text.
				var wrt = new StringWriter();

				foreach (IHelpWriter participant in participants)
				{
					log.Write("WriteHelp", participant);
					participant.WriteHelp(wrt);
				}

				var msg = wrt.ToString();
				if (!string.IsNullOrEmpty(msg))
				{
					this.Log.Write("Help", msg);
					return true;
				}

				return false;
			}
		}

		public bool Finish(TimeSpan inTime)
		{
			using (var log = Log.Section(nameof(Finish)))
			{
				// All runners share one deadline, so each waits only for what is left of inTime.
				// Example: with 10 seconds, if the first runner takes 7, the second gets about 3;
				// once time runs out, the rest count as unfinished without any wait.
				var deadline = DateTime.Now + inTime;

				bool result = true;

				foreach (IRunner participant in _runners)
				{
					inTime = deadline - DateTime.Now;

					if (inTime < TimeSpan.Zero)
					{
						log.Write("WaitingFor", participant);
						result = false;
					}
					else if (participant.Finish(inTime))
					{
						log.Write("Finished", participant);
					}
					else
					{
						log.Write("WaitingFor", participant);
						result = false;
					}
				}

				// Once every runner has finished, pending help is written and the stage goes back
				// to OK so Start can run again.
				if (result)
				{
					log.Write("Finished");
					DoHelp(_helpwriters.ToArray());
					_stage = Stage.OK;
				}

				return result;
			}
		}

		public bool Cancel()
		{
			// A Fail stage is left as it is; any earlier stage becomes Cancel.
			if(_stage < Stage.Cancel)
			{
				_stage = Stage.Cancel;
			}

			DoCancel(_runners.ToArray());

			return true;
		}
	}
}
