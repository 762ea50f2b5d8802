/*
 * Detects which of four USB ports on a Raspberry Pi carry a card reader. The board revision is
 * read from /proc/cpuinfo through the host shell and selects a fixed mapping from report slot to
 * sysfs USB device path. Each path's device properties, fetched from the host, are matched against
 * vendor:model pairs from settings. GetReadersStatus wraps the resulting flags as PPReader objects
 * in slot order.
 */
namespace DalroTo.BriteLio.Config.Data.Backend.PersonalPrinting.CardReader
{
    using System;
    using System.Linq;

    using DalroTo.BriteLio.Common.Logging;
    using DalroTo.BriteLio.Config.Hosting;
    using DalroTo.BriteLio.Transport.Models.PersonalPrinting.RequestModel;

    public class CardReaderBackend : ICardReaderBackend
    {
        private readonly IHost _host;

        private readonly ISettings _settings;
        private readonly ILogHandler _log;

        public CardReaderBackend(IHost host, ISettings settings, ILogService logService)
        {
            this._host = host;
            this._settings = settings;
            this._log = logService.GetHandler<CardReaderBackend>(this);
        }

        public PPReader[] GetReadersStatus()
        {
            // Each flag becomes one PPReader, so the result always has four entries, and index i
            // describes slot i.
            return this.GetActiveUsbCardReaderPorts().Select(t => new PPReader()
                {
                    IsActive = t
                })
                .ToArray();
        }

        public bool[] GetActiveUsbCardReaderPorts()
        {
            var revision = this.GetPiRevision();
            this._log.Write(CodePoint.Debug, $"got revision {revision}");

            // Fixed at four slots. For a revision with no mapping, every slot stays false.
            var readersPresent = new bool[4];
            var devicePath = "/sys/bus/usb/devices/";
            switch (revision)
            {
                case RaspberryRevision.Pi2Bv11Uk:
                case RaspberryRevision.Pi3BUk:
                case RaspberryRevision.Pi2Bv11China:
                case RaspberryRevision.Pi2Bv12:
                case RaspberryRevision.Pi3BChina:
                    // On these boards, slots 0 to 3 map in order to device paths 1-1.2 through
                    // 1-1.5.
                    readersPresent[0] = this.IsCardReader(devicePath + "1-1.2");
                    readersPresent[1] = this.IsCardReader(devicePath + "1-1.3");
                    readersPresent[2] = this.IsCardReader(devicePath + "1-1.4");
                    readersPresent[3] = this.IsCardReader(devicePath + "1-1.5");
                    break;

                case RaspberryRevision.Pi3BPlus:
                case RaspberryRevision.Pi3BPlus1_4:
                    // On the 3B+ revisions, the first two slots sit one level deeper in the sysfs
                    // tree (1-1.1.x), and the last two are swapped relative to path order: slot 2
                    // is 1-1.3 and slot 3 is 1-1.2.
                    readersPresent[0] = this.IsCardReader(devicePath + "1-1.1.2");
                    readersPresent[1] = this.IsCardReader(devicePath + "1-1.1.3");
                    readersPresent[2] = this.IsCardReader(devicePath + "1-1.3");
                    readersPresent[3] = this.IsCardReader(devicePath + "1-1.2");
                    break;

                // Every revision not listed above, including all the Pi 4 members of
                // RaspberryRevision, reports no readers.
                default:
                    this._log.Write(CodePoint.Debug, "Revision unknown. Can not map card readers.");
                    break;
            }

            // Example: flags true, false, true, false are logged as "[0] [ ] [2] [ ]".
            string logOut = string.Join(" ", readersPresent.Select((p, i) => p ? $"[{i}]" : "[ ]"));
            this._log.Write(CodePoint.Debug, $" card reader at: {logOut}");

            return readersPresent;
        }

        public bool IsCardReader(string path)
        {
            string deviceProperties = this._host.GetDevicePropertiesByPath(path);
            // CardReaderVendor is a comma-separated list of vendor:model pairs. For example, an
            // entry "0a12:0001" matches when the properties contain both ID_VENDOR_ID=0a12 and
            // ID_MODEL_ID=0001.
            foreach (var vendorModelPair in this._settings.CardReaderVendor.Split(','))
            {
                var split = vendorModelPair.Split(':').ToArray();
                // Entries that do not split into exactly two parts on ':' are logged and skipped,
                // and the remaining entries are still checked.
                if (split.Length != 2)
                {
                    this._log.Write(CodePoint.Debug, "skipped vendor/model was corrupted");
                    continue;
                }

                var vendor = split[0];
                var model = split[1];
                // The first pair whose model and vendor strings both occur in the property text
                // ends the search with true.
                if (deviceProperties.Contains($"ID_MODEL_ID={model}") && deviceProperties.Contains($"ID_VENDOR_ID={vendor}"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// all know revision of raspberries
        /// </summary>
        public RaspberryRevision GetPiRevision()
        {
            // If cat exits with a non-zero code, the method returns Unknown without logging.
            var result = this._host.Shell.RunCommand("cat", "/proc/cpuinfo");
            if (result.ExitCode != 0)
            {
                return RaspberryRevision.Unknown;
            }

            // Takes the first line containing "Revision". Example: "Revision\t: a02082" splits on
            // ':' to "a02082", which parses as hex 0xA02082, that is Pi3BUk.
            string line = result.Output.Split('\n').FirstOrDefault(x => x.Contains("Revision"));

            if (string.IsNullOrWhiteSpace(line))
            {
                this._log.Write(CodePoint.Debug, "No revision found.");
                this._log.Write(CodePoint.Debug, result.Output);
                return RaspberryRevision.Unknown;
            }

            try
            {
                var split = line.Split(':').ToArray();
                var rev = split[1].Trim();

                // The cast does not check membership. A hex value that matches no member becomes
                // an unnamed enum value, which falls to the default branch in
                // GetActiveUsbCardReaderPorts.
                return (RaspberryRevision)Convert.ToInt32(rev, 16);
            }
            catch (Exception e)
            {
                this._log.Write(CodePoint.Debug, $"unable to find revision in :");
                this._log.Write(CodePoint.Debug, line);
                this._log.Write(CodePoint.Debug, e.Message);
            }

            return RaspberryRevision.Unknown;
        }

        /// <summary>
        /// trace codepoints
        /// </summary>
        public enum CodePoint
        {
            Debug = 0,
        }

        /// <summary>
        /// all know rasberry pi revisios
        /// </summary>
        public enum RaspberryRevision
        {
            /// <summary>
            /// Member values equal the hexadecimal Revision field parsed in GetPiRevision. Unknown,
            /// zero, is returned whenever that parsing fails.
            /// </summary>
            Unknown = 0x000000,

            /// <summary>
            /// Raspberry Pi 2 B Version 1.1 
            /// </summary>
            Pi2Bv11Uk = 0xA01041, // made in uk
            Pi2Bv11China = 0xA21041, // made in china

            /// <summary>
            /// Raspberry Pi 2 B Version 1.2
            /// </summary>
            Pi2Bv12 = 0xA22042,

            /// <summary>
            /// raspberry Pi 3 B
            /// </summary>
            Pi3BUk = 0XA02082, // made in uk
            Pi3BChina = 0XA22082, // made in china

            /// <summary>
            /// raspberry pi 3 b+ revision 1.3
            /// </summary>
            Pi3BPlus = 0XA020D3,

            /// <summary>
            /// raspberry pi B+ revision 1.4
            /// </summary>
            Pi3BPlus1_4 = 0XA020D4,
            /// <summary>
            /// raspberry pi 4 = revision 1.1
            /// </summary>
            Pi41Gb = 0XA03111, // 1 gig ram

            /// <summary>
            /// raspberry pi 4 revision 1.2.1 - 1.2.3
            /// </summary>
            Pi42Gb1 = 0XB03111,
            Pi42Gb2 = 0XB03112, 
            Pi42Gb3=0xB03114, // 2gig ram

            /// <summary>
            /// raspberry pi 4 revision 1.4.1 - 1.4.3
            /// </summary>
            Pi44Gb1 = 0XC03111,
            Pi44Gb2 = 0XC03112,
            Pi44Gb3 = 0XC03114, // 4 gig ram

            Pi48Gb = 0XD03114, // 8 gb ram
        }
    }
}
