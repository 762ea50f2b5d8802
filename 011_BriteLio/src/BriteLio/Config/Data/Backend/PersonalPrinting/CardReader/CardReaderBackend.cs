/*
 * Builds a four-slot table of USB card reader positions for the running Raspberry Pi revision.
 * Each slot is checked by reading the device properties under /sys/bus/usb/devices/<port>. A slot
 * is marked active when the properties contain the vendor and model ids of any pair in the
 * CardReaderVendor setting. Revisions outside the listed ones leave every slot null.
 */
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.PersonalPrinting.RequestModel;

namespace BriteLio.Config.Data.Backend.PersonalPrinting.CardReader
{
	public class CardReaderBackend : ICardReaderBackend
	{
		private readonly IHost _host;
		private readonly ISettings _settings;
		private readonly IRaspberryPiInfo _piInfo;
		private readonly ILogHandler _log;

		public CardReaderBackend(IHost host, ISettings settings, IRaspberryPiInfo piInfo, ILogService logService)
		{
			_host = host;
			_settings = settings;
			_piInfo = piInfo;
			_log = logService.GetHandler<CardReaderBackend>(this);
		}

		public PPReader[] GetUsbCardReaders()
		{
			var revision = _piInfo.GetPiRevision();
			_log.Debug($"got revision {revision}");

			// The array always has four entries; for an unknown revision all of them stay null.
			var readLocations = new PPReader[4];
			const string path = "/sys/bus/usb/devices/";
			switch (revision)
			{
				case RaspberryRevision.Pi2Bv11Uk:
				case RaspberryRevision.Pi3BUk:
				case RaspberryRevision.Pi2Bv11China:
				case RaspberryRevision.Pi2Bv12:
				case RaspberryRevision.Pi3BChina:
					// On these boards slots 0 to 3 map in order to ports 1-1.2 to 1-1.5.
					readLocations[0] = IsCardReader(path, "1-1.2");
					readLocations[1] = IsCardReader(path, "1-1.3");
					readLocations[2] = IsCardReader(path, "1-1.4");
					readLocations[3] = IsCardReader(path, "1-1.5");

					break;
				case RaspberryRevision.Pi3BPlus:
				case RaspberryRevision.Pi3BPlus1_4:
					// On the 3B+ the first two slots sit on the nested 1-1.1.x ports, and slots 2
					// and 3 map to 1-1.3 and then 1-1.2.
					readLocations[0] = IsCardReader(path, "1-1.1.2");
					readLocations[1] = IsCardReader(path, "1-1.1.3");
					readLocations[2] = IsCardReader(path, "1-1.3");
					readLocations[3] = IsCardReader(path, "1-1.2");

					break;
				default:
					_log.Debug("Revision unknown. Can not map card readers.");
					break;
			}

			_log.Debug(" card reader at:\n " + string.Join("\n", readLocations.Select((p, i) => $"  {i} - {p}")));

			return readLocations;
		}

		public PPReader IsCardReader(string path, string port)
		{
			return new PPReader
			{
				IsActive = IsModelSupported(path, port),
				Name = GetReaderName(port)
			};
		}

		private bool IsModelSupported(string path, string port)
		{
			var getDevicePropertiesByPath = _host.GetDevicePropertiesByPath(path + port);

			// The setting is a comma-separated list of vendor:model pairs. An entry that does not
			// split into exactly two parts on ':' is skipped.
			var vendors = _settings.CardReaderVendor.Split(',');
			foreach (var vendor in vendors)
			{
				var modelSplit = vendor.Split(":").ToArray();
				if (modelSplit.Length != 2)
				{
					_log.Debug("skipped vendor/model was corrupted");
					continue;
				}

				var vendorId = modelSplit[0];
				var modelId = modelSplit[1];

				// Vendor and model must both be found for the same pair. For example, "aaaa:bbbb"
				// needs "ID_VENDOR_ID=aaaa" and "ID_MODEL_ID=bbbb".
				var model = getDevicePropertiesByPath.Contains("ID_MODEL_ID=" + modelId);
				var manufacturer = getDevicePropertiesByPath.Contains("ID_VENDOR_ID=" + vendorId);
				if (model && manufacturer) return true;
			}

			return false;
		}

		/// <summary>
		/// The name uses a fixed model text whatever device is detected. For example, port 1-1.2
		/// gives "... (1-1.2:1.0)".
		/// </summary>
		private static string GetReaderName(string serial)
		{
			return $"ACS ACR1252 Dual Reader [ACR1252 Dual Reader PICC] ({serial}:1.0)";
		}
	}
}
