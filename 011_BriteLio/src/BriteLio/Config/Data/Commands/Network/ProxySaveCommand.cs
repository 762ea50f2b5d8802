/*
 * Replaces the whole stored proxy configuration by assigning action.Data itself, so nothing from
 * the previous proxy settings survives unless the input carries it.
 */
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.Network;

namespace BriteLio.Config.Data.Commands.Network;

public class ProxySaveCommand : ManagerCommandBase<ProxyConfig, ProxyConfig>
{
    public ProxySaveCommand(IDataManager<ProxyConfig> manager, ProxyConfig input, bool uninitialized) : base(manager, input, uninitialized, TimeSpan.FromMilliseconds(10000))
    {
    }

    protected override void Change(IDataManagerAction<ProxyConfig> action)
    {
        action.Data = Input!;
    }
}
