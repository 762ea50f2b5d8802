// Stand-in plugin: puts the card-reader stand-in (CardReaderStandIn) in place of the PC/SC binding.
// It must be listed after WinSCardPlugin in the plugins config, whose IWinSCard registration it
// overrides; it reads the card commands from stdin.
using System;
using System.Threading;
using DalroTo.Common.Execution;
using DalroTo.Common.Execution.Plugins;
using DalroTo.Common.SCard.WinSCard;
using DalroTo.PersonalPrinting.FollowMe.Plugins;

namespace CardReader
{
	public class CardReaderPlugin : Plugin
	{
		protected override void Init (IApp app)
		{
			base.Init (app);

			var reader = new CardReaderStandIn ();
			app.RequirePlugin<CompositionPlugin> ().Container.RegisterSingleton<IWinSCard> (reader);
			new Thread (() => reader.Follow (Console.In)) { IsBackground = true }.Start ();
		}
	}
}
