/*
 * Stores the input as the system status's restarting flag through the maintenance manager, then
 * reboots the host. The timeout is 10 seconds.
 */
using System;
using System.Threading;
using BriteLio.Config.Hosting;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.Maintenance;

namespace BriteLio.Config.Data.Commands.System
{
    public class RebootCommand : ManagerCommandBase<SystemStatus, bool>
    {
        private readonly IHost _host;
        

        public RebootCommand(IHost host, IMaintenanceDataManager manager, bool input, bool uninitialized)
            : base(manager, input, uninitialized, TimeSpan.FromMilliseconds(10000))
        {
            _host = host;
        }

        protected override void Change(IDataManagerAction<SystemStatus> action)
        {
            action.Data.IsRestarting = Input;
        }

        public override void Execute(CancellationToken ct)
        {
           // The status is written before the reboot is requested. If the write throws, the host
           // is not rebooted.
           base.Execute(ct);
            _host.Reboot();
        }
    }
}
