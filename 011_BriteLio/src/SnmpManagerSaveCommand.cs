/*
 * Saves one SNMP printer configuration, passing a 10 second timeout to the base command.
 */
using System;
using DalroTo.BriteLio.Config.Data.Commands;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Transport.Models.SNMP;

public class SnmpManagerSaveCommand : ManagerCommandBase<SnmpPrinterConfig, SnmpPrinterConfig>
{
    public SnmpManagerSaveCommand(IDataManager<SnmpPrinterConfig> manager, SnmpPrinterConfig input, bool uninitialized) : base(manager, input, uninitialized, TimeSpan.FromMilliseconds(10000))
    {
    }

    protected override void Change(IDataManagerAction<SnmpPrinterConfig> action)
    {
        // Replaces the stored data wholesale, unlike the global save, which merges fields.
        action.Data = Input;
    }
}
