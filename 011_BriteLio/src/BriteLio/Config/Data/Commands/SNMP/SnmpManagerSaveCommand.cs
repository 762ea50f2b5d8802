/*
 * Replaces the stored SNMP printer config with the input through a generic data manager, using a
 * 10-second timeout.
 */
using System;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.SNMP;

namespace BriteLio.Config.Data.Commands.SNMP
{
    public class SnmpManagerSaveCommand : ManagerCommandBase<
        SnmpPrinterConfig, SnmpPrinterConfig>
    {
        public SnmpManagerSaveCommand(IDataManager<SnmpPrinterConfig> manager, 
                                    SnmpPrinterConfig input, 
                                    bool uninitialized) 
                                : base(manager, 
                                    input, 
                                    uninitialized, 
                                    TimeSpan.FromMilliseconds(10000)
                                )
        {
        }

        protected override void Change(IDataManagerAction<SnmpPrinterConfig> action)
        {
            // No merge: the input reference becomes the data as it is, null included, and fields
            // it lacks are not taken from the previous record.
            action.Data = Input;
        }
    }
}
