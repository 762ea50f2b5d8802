/*
 * Command that asks the host for a factory reset and then stores Input as the restarting flag in
 * the system status; because the reset call comes first, an exception from it leaves the flag
 * unset.
 */
using System;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.Maintenance;

namespace DalroTo.BriteLio.Config.Data.Commands.System
{
    public class FactoryResetCommand : ManagerCommandBase<SystemStatus, bool>
    {

        private readonly IHost _host;

        public FactoryResetCommand(IHost host, IMaintenanceDataManager manager, bool input, bool uninitialized)
            : base(manager, input, uninitialized, TimeSpan.FromSeconds(10))
        {
            _host = host;
        }

        protected override void Change(IDataManagerAction<SystemStatus> action)
        {
		    _host.FactoryReset();
            action.Data.IsRestarting = Input;
        }
    }
}
