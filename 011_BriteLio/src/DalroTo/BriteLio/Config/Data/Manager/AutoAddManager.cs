/*
 * Combines three sources into one AutoAddManagerConfig: the printer part of the service
 * configuration, the discovery data from the find-printer manager and the USB printer data. Each
 * read builds a new config from the three managers. Saving pushes PrinterData and FindPrinterData
 * back through each manager's Action call. UsbPrinter is only read: SetInternData does not write
 * it back, and SetExternData does nothing.
 */
namespace DalroTo.BriteLio.Config.Data.Manager
{
    using Interfaces;
    using BriteLio.Transport.Models;
    using BriteLio.Transport.Models.Service;
    using BriteLio.Common.Logging;

    public class AutoAddManager : DataManagerBase<AutoAddManagerConfig>, IAutoAddManager
    {
        private readonly IServiceDataManager _serviceDataManager;
        private readonly IFindPrinterManager _findPrinterManager;
        private readonly IUsbPrinterManager _usbPrinterManager;
        private readonly ILogHandler _log;

        public AutoAddManager(
            IServiceDataManager serviceDataManager,
            IFindPrinterManager findPrinterManager,
            IUsbPrinterManager usbPrinterManager,
            ILogService logService)
        {
            _serviceDataManager = serviceDataManager;
            _findPrinterManager = findPrinterManager;
            _usbPrinterManager = usbPrinterManager;

            // The handler is taken from the log service for this instance, and the constructor's
            // log entry below needs it to be set first.
            _log = logService.GetHandler(this);
            _log.Write(L.CTOR, "Starting Service");
        }

        protected override AutoAddManagerConfig GetInternData()
        {
            return new AutoAddManagerConfig
            {
                PrinterData = _serviceDataManager.GetData().PrinterConfig,
                FindPrinterData = _findPrinterManager.GetData(),
                UsbPrinter = _usbPrinterManager.GetData()
            };
        }

        protected override void SetExternData(AutoAddManagerConfig newdata, AutoAddManagerConfig olddata)
        {
        }

        protected override void SetInternData(AutoAddManagerConfig newdata, AutoAddManagerConfig olddata)
        {
            // Only the PrinterConfig member of the service data is replaced, and the rest of that
            // data stays as it is. Both Action calls pass false as their second argument; what
            // that does is decided by those managers.
            _serviceDataManager.Action(a => a.Data.PrinterConfig = newdata.PrinterData, false);
            _findPrinterManager.Action(a => a.Data = newdata.FindPrinterData, false);
            _log.Write(L.SaveInternData, "SaveData");
        }

        private enum L
        {
            CTOR,
            SaveInternData
        }
    }
}
