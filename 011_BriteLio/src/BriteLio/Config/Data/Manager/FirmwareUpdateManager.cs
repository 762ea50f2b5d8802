/*
 * Takes a firmware image through a scoped action object and, when that object is disposed, writes
 * the bytes to the configured path and runs a firmware update command. The caller sets Data inside
 * a callback, so the update runs after the callback returns and before Action returns. If the
 * callback throws, the action is cancelled and nothing is written. Failures other than
 * FirmwareUpdateException are wrapped in one carrying the firmware-update translation key.
 */
using BriteLio.Common.Logging;
using BriteLio.Common.Sections;
using BriteLio.Config.Data.Commands.System;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Translation;
using System;
using System.IO;

namespace BriteLio.Config.Data.Manager
{
    public class FirmwareUpdateManager : IFirmwareUpdateManager
    {
        private readonly IHost _host;
        private readonly IMaintenanceDataManager _maintenanceManager;
        private readonly ISettings _settings;

        public FirmwareUpdateManager(
            IHost host,
            ISettings settings,
            IMaintenanceDataManager maintenanceManager)
        {
            if (host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }
            if (maintenanceManager == null)
            {
                throw new ArgumentNullException(nameof(maintenanceManager));
            }


            _host = host;
            _maintenanceManager = maintenanceManager;
            _settings = settings;
        }

        public string Path
        {
            get { return _settings.FirmwareUpdateBinaryPath; }
        }

        public byte[] GetData()
        {
            // A null callback selects DoNothing and returns null, so no update runs.
            return Action<byte[]>(null);
        }

        /// <summary>
        /// Wraps the Action callback into the Func overload. The wrapper is never null, so the
        /// update path is always chosen, and an unset Data makes PerformUpdate return without
        /// writing.
        /// </summary>
        public byte[] Action(Action<IDataManagerAction<byte[]>> actioncall = null, bool uninitialized = false)
        {
            return Action((action) =>
            {
                actioncall?.Invoke(action);
                return action.Data;
            }, uninitialized);
        }

        public TResult Action<TResult>(Func<IDataManagerAction<byte[]>, TResult> actioncall = null, bool uninitialized = false)
        {
            // The using block disposes after the callback's result is computed, and disposal is
            // what triggers the write and update.
            using (var action = new UpgradeAction(actioncall == null ? DoNothing : PerformUpdate))
            {
                try
                {
                    return actioncall == null ? default(TResult) : actioncall(action);
                }
                catch
                {
                    // Cancel swaps the save call to DoNothing so a partly filled image is not
                    // written on disposal; the exception is then rethrown.
                    action.Cancel();
                    throw;
                }
            }
        }

        protected static void DoNothing(byte[] bytes) { }

        protected void PerformUpdate(byte[] bytes)
        {
            // Null means the caller never set Data, so nothing is written.
            if (bytes == null)
            {
                return;
            }

            try
            {
                // The image must be on disk at Path before the command, which is given that same
                // path, runs.
                _host.FileSystem.WriteAllBytes(Path, bytes);

                new FirmwareUpdateCommand(_maintenanceManager, Path, _host, _settings)
                    .Execute(default(System.Threading.CancellationToken));
            }
            catch (FirmwareUpdateException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new FirmwareUpdateException(e, TranslationKey.ERROR_FirmwareUpdate.ToString());
            }
        }

        /// <summary>
        /// Holds the save call and runs it with the current Data on Dispose; Cancel replaces the
        /// call.
        /// </summary>
        private class UpgradeAction : IDataManagerAction<byte[]>, IDisposable
        {
            private Action<byte[]> _saveCall;


            public UpgradeAction(Action<byte[]> saveCall)
            {
                _saveCall = saveCall;
            }

            public byte[] Data { get; set; }

            public void Cancel()
            {
                _saveCall = DoNothing;
            }

            public void Dispose()
            {
                _saveCall(Data);
            }
        }
    }
}
