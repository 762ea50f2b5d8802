/*
 * Command that replaces the whole proxy configuration with the given input, with a ten-second
 * timeout.
 */
using System;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Config.Properties;
using DalroTo.BriteLio.Transport.Models.Network;

namespace DalroTo.BriteLio.Config.Data.Commands.Network
{
    public class ProxySaveCommand : ManagerCommandBase<ProxyConfig, ProxyConfig>
    {
        public ProxySaveCommand(IDataManager<ProxyConfig> manager, ProxyConfig input, bool uninitialized)
            : base(manager, input, uninitialized, TimeSpan.FromMilliseconds(10000))
        { }

        protected override void Change(IDataManagerAction<ProxyConfig> action)
        { 
            // The input object itself becomes Data, so nothing from the previous configuration is
            // kept.
            action.Data = Input;
        }
    }
}
