/*
 * Turns a save of a FollowMeConfig into a tphubpp service action instead of writing data; loading
 * always returns null.
 */
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.PersonalPrinting;

namespace DalroTo.BriteLio.Config.Data.Backend.PersonalPrinting
{
    public class ExternTphubppRestartBackend : IExternPPRestartBackend
    {
        readonly IHost host;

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
            // An active config triggers force_reload, an inactive one a restart.
            host.ServiceAction(DebianServiceName.tphubpp, value.IsActive ? DebianServiceAction.force_reload : DebianServiceAction.restart);
        }
    }
}
