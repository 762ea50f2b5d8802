/*
 * Turns the SNMP proxy on or off by copying only the input's IsEnabled flag into the stored global
 * SNMP config, with a 10-second timeout.
 */
using System;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.SNMP;

namespace BriteLio.Config.Data.Commands.SNMP
{
    public class SnmpProxySaveCommand : ManagerCommandBase<SnmpGlobalConfig, SnmpProxyConfig>
    {
        public SnmpProxySaveCommand(ISnmpManagerManager manager, SnmpProxyConfig input, bool uninitialized) 
            : base(manager, input, uninitialized, TimeSpan.FromMilliseconds(10000))
        {
        }

        protected override void Change(IDataManagerAction<SnmpGlobalConfig> action)
        {
            // Input must be non-null here.
            action.Data.ProxyEnabled = Input.IsEnabled;
        }
    }
}
