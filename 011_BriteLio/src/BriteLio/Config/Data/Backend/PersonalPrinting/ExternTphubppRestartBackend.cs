/*
 * A save enables the tphubpp service when the config is active and disables it otherwise, blocking
 * until the action finishes. LoadData always returns null.
 */
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.PersonalPrinting;

namespace BriteLio.Config.Data.Backend.PersonalPrinting
{
	public class ExternTphubppRestartBackend : IExternPPRestartBackend
	{
		private readonly IHost host;

		public ExternTphubppRestartBackend(IHost host)
		{
			this.host = host;
		}

		public FollowMeConfig LoadData()
		{
			return null;
		}

		public void SaveData(FollowMeConfig value)
		{
			var debianService = DebianService.ServiceAction(host.Shell, DebianServiceName.tphubpp, value.IsActive ? DebianServiceAction.Enable : DebianServiceAction.Disable);
			debianService.Wait();
		}
	}
}
