/*
 * Runs a firmware update: the base Execute first marks the system status as restarting, then the
 * host updates the firmware with Input. On any failure the file at the configured firmware update
 * binary path is deleted before the error is passed on.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Config.Properties;
using DalroTo.BriteLio.Transport.Models.Maintenance;

namespace DalroTo.BriteLio.Config.Data.Commands.System
{
    public class FirmwareUpdateCommand : ManagerCommandBase<SystemStatus, string>
    {
        private readonly IHost _host;

        /// <summary>
        /// Sixty seconds of timeout and uninitialized set to false, unlike the other system
        /// commands.
        /// </summary>
        public FirmwareUpdateCommand(IMaintenanceDataManager manager, string input, IHost host)
            : base(manager, input, false, TimeSpan.FromMilliseconds(60000))
        {
            _host = host;
        }

        public override void Execute(CancellationToken ct)
        {
            // Cancellation is rethrown unchanged after cleanup; update errors keep their error
            // list in a CommandException, and any other exception becomes a CommandException with
            // the FIRMWARE_UPDATE_FAILED key.
            try
            {
                base.Execute(ct);
                _host.UpdateFirmware(Input);
            }
            catch (TaskCanceledException)
            {
                _host.FileSystem.DeleteIfExists(DalroTo.BriteLio.Config.Properties.Settings.Instance.FirmwareUpdateBinaryPath);
                throw;
            }
            catch (FirmwareUpdateException ex)
            {
                _host.FileSystem.DeleteIfExists(DalroTo.BriteLio.Config.Properties.Settings.Instance.FirmwareUpdateBinaryPath);
                throw new CommandException(ex, ex.Errors);
            }
            catch (Exception ex)
            {
                _host.FileSystem.DeleteIfExists(DalroTo.BriteLio.Config.Properties.Settings.Instance.FirmwareUpdateBinaryPath);
                throw new CommandException(ex, Transport.Translation.TranslationKey.FIRMWARE_UPDATE_FAILED.ToString());
            }
        }

        protected override void Change(IDataManagerAction<SystemStatus> action)
        {
            action.Data.IsRestarting = true;
        }
    }
}
