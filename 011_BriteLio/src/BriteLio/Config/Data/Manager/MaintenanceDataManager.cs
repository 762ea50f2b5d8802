/*
 * Reads and saves system status through the internal maintenance backend only, and external writes
 * do nothing. The constructor does not check the backend for null, so a null one fails with a
 * NullReferenceException on first load or save.
 */
using BriteLio.Config.Data.Backend.Maintenance;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.Maintenance;

namespace BriteLio.Config.Data.Manager
{
    public class MaintenanceDataManager : DataManagerBase<SystemStatus>, IMaintenanceDataManager
    {
        private readonly IInternMaintenanceDataBackend dataBackend;

        public MaintenanceDataManager(IInternMaintenanceDataBackend backend)
        {
            dataBackend = backend;
        }
        protected override SystemStatus GetInternalData()
        {
            return dataBackend.LoadData();
        }

        protected override void SetInternalData(SystemStatus newData, SystemStatus oldData)
        {
            dataBackend.SaveData(newData);
        }

        protected override void SetExternalData(SystemStatus newData, SystemStatus oldData)
        { }
    }
}
