/*
 * Pulls in the presence plugin and the follow-me output plugin, so requiring this plugin loads
 * both.
 */
using DalroTo.Common.Execution;
using DalroTo.Common.Execution.Plugins;

namespace DalroTo.PersonalPrinting.FollowMe.Plugins
{
	public class FollowMePlugin : Plugin
	{
		protected override void Init (IApp app)
		{
			base.Init (app);

			app.RequirePlugin<PresencePlugin> ();
			app.RequirePlugin<FollowMeOutputPlugin> ();
		}
	}
}
