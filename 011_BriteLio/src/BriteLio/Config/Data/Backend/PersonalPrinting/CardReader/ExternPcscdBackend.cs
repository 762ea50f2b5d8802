/*
 * Starts, stops or restarts the pcscd service through the host shell, blocking each call until the
 * service action task finishes.
 */
using BriteLio.Config.Hosting;

namespace BriteLio.Config.Data.Backend.PersonalPrinting.CardReader
{
	public class ExternPcscdBackend : IExternPcscdBackend
	{
		private readonly IHost host;

		public ExternPcscdBackend(IHost host)
		{
			this.host = host;
		}

		public void Start()
		{
			DebianService.ServiceAction(host.Shell, DebianServiceName.pcscd, DebianServiceAction.Start).Wait();
		}

		public void Stop()
		{
			DebianService.ServiceAction(host.Shell, DebianServiceName.pcscd, DebianServiceAction.Stop).Wait();
		}

		public void Restart()
		{
			DebianService.ServiceAction(host.Shell, DebianServiceName.pcscd, DebianServiceAction.Restart).Wait();
		}
	}
}
