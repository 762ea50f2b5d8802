/*
 * Replaces the stored Strato config with the input through its data manager, with a 10-second
 * timeout.
 */
using System;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.Strato;

namespace BriteLio.Config.Data.Commands.Strato
{
    public class StratoSaveCommand : ManagerCommandBase<StratoConfig, StratoConfig>
    {
        public StratoSaveCommand(IDataManager<StratoConfig> manager, StratoConfig input, bool uninitialized) 
            : base(manager, input, uninitialized, TimeSpan.FromMilliseconds(10000))
        {
        }

        protected override void Change(IDataManagerAction<StratoConfig> action)
        {
            // Whole-object replacement; a null input is assigned as it is.
            action.Data = Input;
        }
    }
}
