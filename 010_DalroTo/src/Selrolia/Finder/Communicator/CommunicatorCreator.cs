using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace DalroTo.Selrolia.Finder.Communicator
{
    public static class CommunicatorCreator
    {
        /// <summary>
        /// Creates one communicator per active adapter address. An adapter whose socket cannot be
        /// created is dropped without notice.
        /// </summary>
        public static IEnumerable<ICommunicator> BuildCommunicators(IPAddress multicastAddress)
        {
            var nifProvider = App.Container.Resolve<DalroTo.Selrolia.Finder.Model.Interfaces.INetIfaceConfigurationProvider>();

            // The query is lazy, so each enumeration of the result creates new sockets.
            return nifProvider.MergedConfigurations
                .Where(c => c.Active)
                .Select(c => c.Address)
                .Select(addressText =>
                {
                    try
                    {
                        return new DualCommunicator(addressText, multicastAddress);
                    }
                    catch (Exception)
                    {
                    }
                    return null;
                })
                .Where(a => a != null);
        }
    }
}
