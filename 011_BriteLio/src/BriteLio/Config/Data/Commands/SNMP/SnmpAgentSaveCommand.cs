/*
 * Saves an SNMP agent config through the agent manager with a 10-second timeout. A non-null input
 * replaces the stored record. A null input zeroes only its revision hash.
 */
using System;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.SNMP;

namespace BriteLio.Config.Data.Commands.SNMP
{
    public class SnmpAgentSaveCommand : ManagerCommandBase<SnmpAgentConfig, SnmpAgentConfig>
    {
        public SnmpAgentSaveCommand(ISnmpAgentManager manager, SnmpAgentConfig input, bool uninitialized) : base(
            manager, input, uninitialized, TimeSpan.FromMilliseconds(10000))
        {
        }

        protected override void Change(IDataManagerAction<SnmpAgentConfig> action)
        {
            //Save empty Snmpconfig? that means delete config
            if (Input == null)
            {
                // Only the hash changes here. Every other field of the stored agent config keeps
                // its current value.
                action.Data.RevisionHash = 0;
                return;
            }

            // Whole-object replacement: fields not set in the input are not merged from the old
            // record.
            action.Data = Input;
        }
    }
}
