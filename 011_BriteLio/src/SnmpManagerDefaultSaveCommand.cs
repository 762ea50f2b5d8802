/*
 * Saves the global SNMP configuration by merging the input into the stored data, passing a 10
 * second timeout to the base command.
 */
using System;
using DalroTo.BriteLio.Config.Data.Commands;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Transport.Models.SNMP;

public class SnmpManagerDefaultSaveCommand : ManagerCommandBase<SnmpGlobalConfig, SnmpGlobalConfig>
{
    public SnmpManagerDefaultSaveCommand(ISnmpManagerManager manager, SnmpGlobalConfig input, bool uninitialized) : base(manager, input, uninitialized, TimeSpan.FromMilliseconds(10000))
    {
    }

    protected override void Change(IDataManagerAction<SnmpGlobalConfig> action)
    {
        action.Data.IsActive = Input.IsActive;
        // Null version configs and an undefined SelectedVersion keep the stored values; IsActive
        // is always overwritten.
        action.Data.V1Config = Input.V1Config ?? action.Data.V1Config;
        action.Data.V3Config = Input.V3Config ?? action.Data.V3Config;
        action.Data.SelectedVersion = Enum.IsDefined(typeof(SnmpVersion), Input.SelectedVersion) ? Input.SelectedVersion : action.Data.SelectedVersion;
    }
}
