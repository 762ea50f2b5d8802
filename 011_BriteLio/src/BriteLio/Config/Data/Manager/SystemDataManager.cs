/*
 * Exposes a SystemConfig held by a single internal backend. Reads load from it and writes save the
 * new value to it. There is no external side.
 */
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Config.Data.Backend.Service;
using BriteLio.Transport.Models.Maintenance;

namespace BriteLio.Config.Data.Manager
{
    public class SystemDataManager : DataManagerBase<SystemConfig>, ISystemDataManager
	{
		private readonly IInternSystemDataBackend _internalDataBackend;

		#region ctor
		public SystemDataManager(IInternSystemDataBackend internalDataBackend)
		{
			_internalDataBackend = internalDataBackend;
		}
		#endregion

		#region DataManagerBase<SystemConfig> abstract methods and overrides
		protected override SystemConfig GetInternalData()
		{
			return this._internalDataBackend.LoadData();
		}

		/// <summary>
		/// Left empty because system settings have no external target; only SetInternalData
		/// persists changes.
		/// </summary>
		protected override void SetExternalData(SystemConfig newdata, SystemConfig olddata) 
		{
		}

		protected override void SetInternalData(SystemConfig newdata, SystemConfig olddata)
		{
			this._internalDataBackend.SaveData(newdata);
		}
		#endregion
	}
}
