using System.Linq;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Printing;

namespace BriteLio.Config.Data.Manager
{
    /// <summary>
    /// Run after a restore: a USB printer whose port is not among the device's printer devices is
    /// pointed at the device that resolves to the same real path, so a port saved under another
    /// name (by-path or by-id) keeps its printer.
    /// </summary>
    public class UsbPortMigration : IUsbPortMigration
    {
        private readonly IServiceDataManager _serviceDataManager;
        private readonly IHost _host;

        public UsbPortMigration(IServiceDataManager serviceDataManager, IHost host)
        {
            _serviceDataManager = serviceDataManager;
            _host = host;
        }

        public void Run()
        {
            var devices = _host.GetPrinterDevicesNew().Select(d => new { Device = d, RealPath = _host.GetRealPath(d) }).ToArray();
            _serviceDataManager.Action(action =>
            {
                var moved = action.Data.PrinterConfig.Printers
                    .Where(p => p.Address?.Backend == BackendType.Usb && devices.All(d => d.Device != p.Address.UsbPort));
                foreach (var printer in moved)
                {
                    var realPath = _host.GetRealPath(printer.Address.UsbPort);
                    var device = devices.FirstOrDefault(d => realPath != null && d.RealPath == realPath);
                    if (device != null)
                        printer.Address.UsbPort = device.Device;
                }
            });
        }
    }
}
