/*
 * Builds the dependency container shared by the other plugins. On init it asks the app's
 * compositor for a fresh container and fills it with the follow-me config factory, the plugins,
 * setup, parser, observers and a thread-pool task runner. Other plugins read Container once this
 * plugin has initialised, and compile it to resolve their observers and monitors.
 */
using DalroTo.Common.Config;
using DalroTo.Common.Execution;
using DalroTo.Common.Execution.IOC;
using DalroTo.Common.Execution.Plugins;
using DalroTo.Common.Presence.Parser;
using DalroTo.Common.Tasks;
using DalroTo.PersonalPrinting.FollowMe.Models;
using DalroTo.PersonalPrinting.FollowMe.Observers;
using DalroTo.PersonalPrinting.FollowMe.Setup;

namespace DalroTo.PersonalPrinting.FollowMe.Plugins
{
	public class CompositionPlugin : Plugin
	{
		public IContainer Container { get; private set; }

		protected override void Init (IApp app)
		{
			base.Init (app);

			Container = Configure (app.Require<ICompositor> ().Create ());
		}

		public IContainer Configure (IContainer container)
		{
			// FollowMeConfig comes from the config service's "default" entry rather than being
			// built by the container.
			container.RegisterFactory<FollowMeConfig> (r => r.Resolve<IConfigService> ().Load<FollowMeConfig> ("default"));

			container.Register <PresencePlugin> ();
			container.Register <FollowMeOutputPlugin> ();
			container.Register <JustPrintInputPlugin> ();
			container.Register <JustPrintOutputPlugin> ();

			container.Register <IFollowMeSetup, FollowMeSetup> ();
			container.Register <IPresenceParser, PresenceParser> ();

			container.Register <FollowMeObserver> ();
			container.Register <JustPrintObserver> ();
			container.Register <PersonalPrintingObserver> ();

			container.RegisterSingleton<ITaskRunner> (ThreadPoolTaskRunner.Default);
			return container;
		}

	}
}
