/*
 * Keeps TimeConfig in an internal and an external backend and saves it to both. When merging,
 * external Ntp and Sys values take precedence, and internal values fill in only where the external
 * side returns null.
 */
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Config.Data.Backend.Time;
using BriteLio.Transport.Models.Time;

namespace BriteLio.Config.Data.Manager
{
	public class TimeDataManager : DataManagerBase<TimeConfig>, ITimeDataManager
	{
		#region private Fields
		private readonly IExternTimeDataBackend externDataBackend;
		private readonly IInternTimeDataBackend internDataBackend;
		#endregion

		#region ctor
		public TimeDataManager(IInternTimeDataBackend internDataBackend, IExternTimeDataBackend externDataBackend)
		{
			this.internDataBackend = internDataBackend;
			this.externDataBackend = externDataBackend;
		}
		#endregion

		#region DataManagerBase<TimeConfig> abstract methods and overrides
		protected override TimeConfig GetExternalData()
		{
			return this.externDataBackend.LoadData();
		}

		protected override TimeConfig GetInternalData()
		{
			return this.internDataBackend.LoadData();
		}

		protected override TimeConfig GetMergedData(TimeConfig dataIntern, TimeConfig dataExtern)
		{
			// If external Ntp is null and Sys is set, Ntp keeps its internal value and Sys is
			// replaced by the external one. The internal object is changed in place and returned.
			dataIntern.Ntp = dataExtern.Ntp ?? dataIntern.Ntp;
			dataIntern.Sys = dataExtern.Sys ?? dataIntern.Sys;
			return dataIntern;
		}

		protected override void SetExternalData(TimeConfig newdata, TimeConfig olddata)
		{
			this.externDataBackend.SaveData(newdata);
		}

		protected override void SetInternalData(TimeConfig newdata, TimeConfig olddata)
		{
			this.internDataBackend.SaveData(newdata);
		} 
		#endregion
	}
}
