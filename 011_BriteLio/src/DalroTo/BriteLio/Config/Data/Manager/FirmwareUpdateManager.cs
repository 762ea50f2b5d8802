/*
 * Applies a firmware image given as bytes through the data-manager action pattern. Action wraps
 * the callback in an UpgradeAction whose Dispose runs the save call on the Data the callback left,
 * so the update happens when the using block ends. With no callback the save call is DoNothing. If
 * the callback throws, Cancel swaps in DoNothing, so nothing is written. PerformUpdate writes the
 * bytes to the configured path and then runs the firmware update command.
 */
using System;
using System.Threading;
using DalroTo.BriteLio.Config.Data.Commands.System;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Config.Data.Manager
{
	public class FirmwareUpdateManager : IFirmwareUpdateManager
	{
        #region private fields
        private readonly IHost _host;
        private readonly IMaintenanceDataManager _maintenanceManager;
        private readonly ISettings _settings;
        #endregion 

        #region IDataManager<byte[]>
        public byte[] GetData()
        {
            // No callback is passed, so no update runs and default(byte[]), which is null, is
            // returned.
            return Action<byte[]>(null);
        }
        public byte[] Action(Action<IDataManagerAction<byte[]>> actioncall = null, bool uninitialized = false)
        {
            // Adapts an Action callback to the Func overload. The returned Data is read before
            // Dispose runs the update.
            return Action(action =>
            {
                if (actioncall != null)
                {
                    actioncall.Invoke(action);
                }

                return action.Data;
            }, uninitialized);
        }
        public TResult Action<TResult>(Func<IDataManagerAction<byte[]>,TResult> actioncall = null, bool uninitialized = false)
        {
            // PerformUpdate is attached only when a callback exists; otherwise disposal does
            // nothing.
            using (var updateAction = new UpgradeAction(actioncall == null ? DoNothing : new Action<byte[]>(PerformUpdate)))
            {
                try
                {
                    if (actioncall != null)
                    {
                        return actioncall.Invoke(updateAction);
                    }
                    return default(TResult);
                }
                catch
                {
                    // Dispose still runs when the using block is left by the rethrow, so Cancel
                    // must come first to keep it from writing.
                    updateAction.Cancel();
                    throw;
                }
            }
        }
        #endregion
        #region protected methods
        protected static void DoNothing(byte[] bytes) { }
        protected void PerformUpdate(byte[] bytes)
        {
            // Data left unset by the callback means no update takes place.
            if (bytes == null)
            {
                return;
            }

            try
            {
                 _host.FileSystem.WriteAllBytes(Path, bytes);
                new FirmwareUpdateCommand(_maintenanceManager, Path, _host).Execute(CancellationToken.None);
            }
            catch (FirmwareUpdateException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Any other failure while writing the file or running the command is wrapped with
                // the WrongImageVersion key. A FirmwareUpdateException passes through unchanged.
                throw new FirmwareUpdateException(e, new[] { TranslationKey.WrongImageVersion.ToString() });
            }
        }
        #endregion 

        #region UpgradeAction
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
                _saveCall.Invoke(Data);
            }
        }
        #endregion 
        #region constructor
        public FirmwareUpdateManager(IHost host, ISettings settings, IMaintenanceDataManager maintenanceManager)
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
        #endregion

        #region properties
        public string Path {
            get {
                return _settings.FirmwareUpdateBinaryPath;
            }
        }
        #endregion
    }
}
