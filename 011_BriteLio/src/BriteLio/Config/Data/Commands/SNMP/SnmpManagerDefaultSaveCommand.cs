/*
 * Merges a global SNMP manager config into the stored one with a 10-second timeout. IsActive is
 * always copied. The V1 and V3 configs are copied only when non-null. The selected version is
 * copied only when it is a defined SnmpVersion value.
 */
using System;
using System.Runtime.CompilerServices;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.SNMP;
using BriteLio.Transport.Models.SNMP.V1;
using BriteLio.Transport.Models.SNMP.V3;

namespace BriteLio.Config.Data.Commands.SNMP
{
    public class SnmpManagerDefaultSaveCommand : ManagerCommandBase<SnmpGlobalConfig, SnmpGlobalConfig>
    {
        public SnmpManagerDefaultSaveCommand(ISnmpManagerManager manager, SnmpGlobalConfig input, bool uninitialized) 
            : base(manager, input, uninitialized, TimeSpan.FromMilliseconds(10000))
        {
        }

        protected override void Change(IDataManagerAction<SnmpGlobalConfig> action)
        {
            // Input must not be null; all four assignments read from it.
            action.Data.IsActive = Input.IsActive;
            action.Data.V1Config = Input.V1Config ?? action.Data.V1Config;
            action.Data.V3Config = Input.V3Config ?? action.Data.V3Config;
            // An undefined value, such as an integer cast to SnmpVersion that names no member,
            // keeps the stored version.
            action.Data.SelectedVersion = Enum.IsDefined(typeof(SnmpVersion), Input.SelectedVersion) ? Input.SelectedVersion : action.Data.SelectedVersion;
        }
    }
}
