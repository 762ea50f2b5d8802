using System.Linq;
using DalroTo.BriteLio.Config.Data.Backend;
using DalroTo.LorriVel.Discovery.Manager;
using DalroTo.LorriVel.Model.Interfaces;

namespace DalroTo.LorriVel.Model
{
    /// <summary>
    /// The interfaces of this machine, each IPv4 address one entry, merged with the stored ones:
    /// the store holds the entries the user switched off, matched by address.
    /// </summary>
    public class NetIfaceConfigurationProvider : INetIfaceConfigurationProvider
    {
        private readonly IDataBackend<NetIfaceConfigurationWrapper> backend;

        public NetIfaceConfigurationProvider(IDataBackend<NetIfaceConfigurationWrapper> backend)
        {
            this.backend = backend;
        }

        public NetIfaceConfiguration[] MergedConfigurations
        {
            get
            {
                var inactive = PersistedConfigurations.Where(c => !c.Active).Select(c => c.Address).ToArray();
                return InterfaceInformation.GetAll()
                    .Select(i => new NetIfaceConfiguration
                    {
                        Address = i.IpAddress.ToString(),
                        Name = i.Name,
                        Desc = i.Description,
                        Active = !inactive.Contains(i.IpAddress.ToString())
                    })
                    .ToArray();
            }
        }

        public NetIfaceConfiguration[] PersistedConfigurations
        {
            get { return backend.Data.Configurations; }
            set { backend.Data = new NetIfaceConfigurationWrapper { Configurations = value }; }
        }
    }
}
