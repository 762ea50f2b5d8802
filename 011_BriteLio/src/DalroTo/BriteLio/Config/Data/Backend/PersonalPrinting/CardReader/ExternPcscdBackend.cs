/*
 * Starts, stops or restarts the pcscd system service. Each public method forwards one
 * DebianServiceAction to a single helper, which calls IHost.ServiceAction with the pcscd service
 * name.
 */
namespace DalroTo.BriteLio.Config.Data.Backend.PersonalPrinting.CardReader
{
    using DalroTo.BriteLio.Config.Hosting;

    public class ExternPcscdBackend : IExternPcscdBackend
    {
        private readonly IHost host;

        public ExternPcscdBackend(IHost host)
        {
            this.host = host;
        }

        public void Start()
        {
            this.Service(DebianServiceAction.Start);
        }

        public void Stop()
        {
            this.Service(DebianServiceAction.Stop);
        }

        public void Restart()
        {
            this.Service(DebianServiceAction.Restart);
        }

        private void Service(DebianServiceAction action)
        {
            this.host.ServiceAction(DebianService.Names.pcscd, action);
        }
    }
}
