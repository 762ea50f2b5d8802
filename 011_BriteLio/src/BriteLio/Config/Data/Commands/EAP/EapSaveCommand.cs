/*
 * Replaces the EAP section of the stored network configuration with the given EapConfig as one
 * object, passing a ten-second TimeSpan to the base command.
 */
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.EAP;
using BriteLio.Transport.Models.Network;

namespace BriteLio.Config.Data.Commands.EAP;

public class EapSaveCommand : ManagerCommandBase<NetworkConfig, EapConfig>
{
    public EapSaveCommand(IDataManager<NetworkConfig> manager, EapConfig input, bool uninitialized) : base(manager, input, uninitialized, TimeSpan.FromMilliseconds(10000))
    {
    }

    protected override void Change(IDataManagerAction<NetworkConfig> action)
    {
        // Input must be non-null here; the object is assigned whole, not merged field by field.
        action.Data.Eap = Input!;
    }
}
