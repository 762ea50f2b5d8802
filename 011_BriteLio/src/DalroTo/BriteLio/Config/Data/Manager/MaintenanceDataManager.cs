/*
 * Stores system status through a single internal backend. Nothing is pushed outward, because the
 * external setter is empty.
 */
using DalroTo.BriteLio.Transport.Models.Maintenance;
using DalroTo.BriteLio.Config.Data.Backend.Maintenance;
using DalroTo.BriteLio.Config.Data.Backend;

namespace DalroTo.BriteLio.Config.Data.Manager
{
    public class MaintenanceDataManager : DataManagerBase<SystemStatus>, IMaintenanceDataManager
    {
        private readonly IInternMaintenanceDataBackend dataBackend;

        public MaintenanceDataManager(IInternMaintenanceDataBackend backend)
        {
            dataBackend = backend;
        }

        protected override SystemStatus GetInternData()
        {
            return dataBackend.LoadData();
        }

        protected override void SetInternData(SystemStatus newdata, SystemStatus olddata)
        {
            dataBackend.SaveData(newdata);
        }

        /// <summary>
        /// Left empty, so saving status only persists it internally.
        /// </summary>
        protected override void SetExternData(SystemStatus newdata, SystemStatus olddata)
        {
        }
    }
}
