/*
 * Replaces the IPv4 section of the stored network configuration with the given ConfigIpV4 as one
 * object; Input must be non-null when Change runs.
 */
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.Network;

namespace BriteLio.Config.Data.Commands.Network;

public class IpV4ChangeCommand : ManagerCommandBase<NetworkConfig, ConfigIpV4>
{
    public IpV4ChangeCommand(IDataManager<NetworkConfig> manager, ConfigIpV4 input, bool uninitialized) : base(manager, input, uninitialized, TimeSpan.FromMilliseconds(10000))
    {
    }

    protected override void Change(IDataManagerAction<NetworkConfig> action)
    {
        action.Data.IpV4 = Input!;
    }
}
