/*
 * Command that stores Input as the restarting flag in the system status and then asks the host to
 * reboot; the flag is written to Data before Reboot is called.
 */
using System;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Config.Properties;
using DalroTo.BriteLio.Transport.Models.Maintenance;

namespace DalroTo.BriteLio.Config.Data.Commands.System
{
    public class RebootCommand : ManagerCommandBase<SystemStatus, bool>
    {
        /// <summary>
        /// Public and settable, so the host used by Change can be replaced after construction.
        /// </summary>
        public IHost Host { get; set; }

        public RebootCommand(IHost host, IMaintenanceDataManager manager, bool input, bool uninitialized)
            : base(manager, input, uninitialized, TimeSpan.FromMilliseconds(10000))
        {
            Host = host;
        }

        protected override void Change(IDataManagerAction<SystemStatus> action)
        {
            action.Data.IsRestarting = Input;
            Host.Reboot();
        }
    }
}
