/*
 * Command that replaces the whole Strato configuration with the given input, with a ten-second
 * timeout.
 */
using System;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Config.Properties;
using DalroTo.BriteLio.Transport.Models.Strato;

namespace DalroTo.BriteLio.Config.Data.Commands.Strato
{
    public class StratoSaveCommand : ManagerCommandBase<StratoConfig, StratoConfig>
    {
        public StratoSaveCommand(IDataManager<StratoConfig> manager, StratoConfig input, bool uninitialized)
            : base(manager, input, uninitialized, TimeSpan.FromMilliseconds(10000))
        { }
        protected override void Change(IDataManagerAction<StratoConfig> action)
        {
            // The input object becomes Data as is, so no field of the old configuration survives.
            action.Data = Input;
        }
    }
}
