/*
 * Command that saves SNMP agent settings: a non-null input replaces the whole configuration, while
 * a null input keeps it and only sets RevisionHash to zero.
 */
using System;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Config.Properties;
using DalroTo.BriteLio.Transport.Models.SNMP;

namespace DalroTo.BriteLio.Config.Data.Commands.Network
{
    public class SnmpAgentSaveCommand : ManagerCommandBase<SnmpAgentConfig, SnmpAgentConfig>
    {
        public SnmpAgentSaveCommand(ISnmpAgentManager manager, SnmpAgentConfig input, bool uninitialized)
            : base(manager, input, uninitialized, TimeSpan.FromMilliseconds(10000))
        { }
        protected override void Change(IDataManagerAction<SnmpAgentConfig> action)
        {
            // With null input, Data must already exist, since its field is written directly.
            if(Input == null)
            {
                action.Data.RevisionHash = 0;
            }
            else
            {
                action.Data = Input;
            }
        }
    }
}
