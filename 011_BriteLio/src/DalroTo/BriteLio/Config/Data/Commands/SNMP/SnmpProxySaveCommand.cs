/*
 * Command that copies only the IsEnabled flag of the SNMP proxy input into the global SNMP
 * configuration's ProxyEnabled, with a ten-second timeout.
 */
using System;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Config.Properties;
using DalroTo.BriteLio.Transport.Models.SNMP;

namespace DalroTo.BriteLio.Config.Data.Commands.SNMP
{
    public class SnmpProxySaveCommand : ManagerCommandBase<SnmpGlobalConfig, SnmpProxyConfig>
    {
        public SnmpProxySaveCommand(ISnmpManagerManager manager, SnmpProxyConfig input, bool uninitialized)
            : base(manager, input, uninitialized, TimeSpan.FromMilliseconds(10000))
        { }
        protected override void Change(IDataManagerAction<SnmpGlobalConfig> action)
        {
            // Input is read without a null check, so callers must pass one.
            action.Data.ProxyEnabled = this.Input.IsEnabled;
        }
    }
}
