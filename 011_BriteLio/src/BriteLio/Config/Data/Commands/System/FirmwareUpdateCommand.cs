/*
 * Runs a firmware update. The base Execute checks the token and runs an empty manager action, then
 * the host updates the firmware from the input string. Any failure deletes the file at the
 * configured firmware binary path. It then surfaces as a TaskCanceledException or as a
 * CommandException carrying error keys. The timeout is 60 seconds.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BriteLio.Config.Hosting;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.Maintenance;
using BriteLio.Transport.Translation;

namespace BriteLio.Config.Data.Commands.System
{
    public class FirmwareUpdateCommand: ManagerCommandBase<SystemStatus, string>
    {
        private readonly IHost _host;
        private readonly ISettings _settings;

        public FirmwareUpdateCommand(IMaintenanceDataManager manager, string input, Hosting.IHost host, Hosting.ISettings settings)
            : base(manager, input, false, TimeSpan.FromMilliseconds(60000))
        {
            _host = host;
            _settings = settings;
        }

        public override void Execute(CancellationToken ct)
        {
            try
            {
                base.Execute(ct);
                // Reached only if the token check passed; the input string is handed to the host
                // unchanged.
                _host.UpdateFirmware(Input);
            }
            catch (TaskCanceledException)
            {
                // An OperationCanceledException from the token check is not a
                // TaskCanceledException, so it ends up in the general catch below and is wrapped
                // there instead of rethrown here.
                _host.FileSystem.DeleteIfExists(_settings.FirmwareUpdateBinaryPath);
                throw;
            }
            catch (FirmwareUpdateException e)
            {
                // The update's own error keys are passed on in the CommandException.
                _host.FileSystem.DeleteIfExists(_settings.FirmwareUpdateBinaryPath);
                throw new CommandException(e, e.Errors);
            }
            catch (Exception e)
            {
                _host.FileSystem.DeleteIfExists(_settings.FirmwareUpdateBinaryPath);
                // Any other failure reports the single STATE_FAILED translation key.
                throw new CommandException(e, new[] { TranslationKey.STATE_FAILED.ToString() });
            }
        }

        /// <summary>
        /// Leaves the status unchanged, though base.Execute still runs the manager action with it.
        /// </summary>
        protected override void Change(IDataManagerAction<SystemStatus> action)
        {
        }
    }
}
