/*
 * Command that sets only the IPv4 part of the network configuration to the given value, with a
 * ten-second timeout.
 */
using System;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Config.Properties;
using DalroTo.BriteLio.Transport.Models.Network;

namespace DalroTo.BriteLio.Config.Data.Commands.Network
{
    public class IpV4ChangeCommand : ManagerCommandBase<NetworkConfig, ConfigIpV4>
    {
        public IpV4ChangeCommand(IDataManager<NetworkConfig> manager, ConfigIpV4 input, bool uninitialized)
            : base(manager, input, uninitialized, TimeSpan.FromMilliseconds(10000))
        { }

        protected override void Change(IDataManagerAction<NetworkConfig> action)
        {
            // Other network settings in Data stay as they are.
            action.Data.IpV4 = Input;
        }
    }
}
