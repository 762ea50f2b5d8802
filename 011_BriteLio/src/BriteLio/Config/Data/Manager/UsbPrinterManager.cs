/*
 * Reports the USB printers currently connected to the host as a read-only list. For each device,
 * the code reads its udev properties and derives the manufacturer, the model and the device path
 * used for the IEEE 1284 query. Both set methods are empty, so writes change nothing.
 */
using BriteLio.Config.Data.Manager.Interfaces;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BriteLio.Common.Hosting;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Printing;

namespace BriteLio.Config.Data.Manager
{
	public class UsbPrinterManager : DataManagerBase<ConnectedUsbPrinters>,IUsbPrinterManager
	{
		private readonly IHost Host;
		private readonly IShell Shell;

		#region ctor
		public UsbPrinterManager(IHost host, IShell shell)
		{
			Host = host;
			Shell = shell;
		}
		#endregion

		protected override ConnectedUsbPrinters GetInternalData()
		{
			// Select is lazy: the host queries run once per device when ToArray below builds the
			// list.
			var devices = Host.GetPrinterDevicesNew().Select(device =>
			{
			    var udevProps = Host.GetDevicePropertiesByName(device);
			    // The capture takes everything after "DEVPATH=" up to the end of that line,
			    // because . does not match a newline.
			    var rgx = new Regex(@"DEVPATH=(?<data>.*)");
			    var match = rgx.Match(udevProps);
			    var dev = match.Groups["data"].Value;
			    var ieee = Host.GetIeeeFromUsbPrinter(dev);

				return new ConnectedUsbPrinter
				{
					Device = device,
					Manufacturer = Host.GetManufacturerFromAttributeDump(udevProps),
					Model = Host.GetModelFromAttributeDump(udevProps),
					Ieee1284 = ieee,
				};
			});

			return new ConnectedUsbPrinters
			{
				Printers = devices.ToArray()
			};
		}

		protected override void SetInternalData(ConnectedUsbPrinters newdata, ConnectedUsbPrinters olddata)
		{
			// This data manager is read only.
		}    

        protected override void SetExternalData(ConnectedUsbPrinters newdata, ConnectedUsbPrinters olddata)
        {
            // This data manager is read only.
        }

        /// <summary>
        /// Replaces NULs with spaces and trims the result. The ASCII round trip then turns
        /// non-ASCII characters into '?', and '?', backslash, comma, period, CR and LF are removed.
        /// "HP, Inc.\0" becomes "HP Inc". Blank input throws.
        /// </summary>
        private static string RemoveInvalidChars(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException(name);
            }

            var result = name.Replace('\0', ' ').Trim();
            return Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(result))
                .Replace("?", "")
                .Replace("\\", "")
                .Replace(",", "")
                .Replace(".", "")
                .Replace("\r", "")
                .Replace("\n", "");
		}
	}
}
