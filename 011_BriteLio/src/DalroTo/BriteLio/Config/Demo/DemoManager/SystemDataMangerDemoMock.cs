/*
 * Demo manager for SystemConfig that keeps data only in the injected internal backend. Reads and
 * internal writes go to that backend, and external writes are ignored. With a null backend, reads
 * return null and writes do nothing.
 */
using DalroTo.BriteLio.Config.Data.Backend;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Transport.Models.Maintenance;

namespace DalroTo.BriteLio.Config.Demo.DemoManager
{
    public class SystemDataMangerDemoMock : DataManagerBase<SystemConfig>
    {
        private readonly IDataBackend<SystemConfig> _internalDataBackend;

        public SystemDataMangerDemoMock(IDataBackend<SystemConfig> internDataBackend)
        {
            _internalDataBackend = internDataBackend;
        }

        protected override SystemConfig GetInternData()
        {
            return _internalDataBackend?.LoadData();
        }

        /// <summary>
        /// No external system exists for this data, so nothing is written.
        /// </summary>
        protected override void SetExternData(SystemConfig newdata, SystemConfig olddata)
        {
        }

        protected override void SetInternData(SystemConfig newdata, SystemConfig olddata)
        {
            _internalDataBackend?.SaveData(newdata);
        }
    }
}
