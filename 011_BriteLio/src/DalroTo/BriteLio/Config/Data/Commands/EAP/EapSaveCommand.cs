/*
 * Replaces the whole EAP section of the network configuration with the given EapConfig through the
 * data manager; no fields are merged, and uninitialized is passed to the base command unchanged.
 */
using System;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Transport.Models.EAP;
using DalroTo.BriteLio.Transport.Models.Network;

namespace DalroTo.BriteLio.Config.Data.Commands.EAP
{
    public class EapSaveCommand : ManagerCommandBase<NetworkConfig, EapConfig>
    {
        public EapSaveCommand(IDataManager<NetworkConfig> manager, EapConfig input, bool uninitialized)
            : base(manager, input, uninitialized, TimeSpan.FromMilliseconds(10000)) 
        { }
        
        protected override void Change(IDataManagerAction<NetworkConfig> action)
        {
            action.Data.Eap = Input;
        }
    }
}
