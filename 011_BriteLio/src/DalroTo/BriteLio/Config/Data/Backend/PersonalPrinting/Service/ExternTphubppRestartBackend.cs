/*
 * Controls the tphubpp system service from a FollowMeConfig: saving restarts the service when the
 * config is active and stops it otherwise. Loading returns null.
 */
namespace DalroTo.BriteLio.Config.Data.Backend.PersonalPrinting.Service
{
    using DalroTo.BriteLio.Config.Hosting;
    using DalroTo.BriteLio.Transport.Models.PersonalPrinting;

    /// <summary>
    /// used to control the service itself
    /// </summary>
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
            this.host.ServiceAction(DebianService.Names.tphubpp, value.IsActive ? DebianServiceAction.Restart : DebianServiceAction.Stop);
        }
    }
}
