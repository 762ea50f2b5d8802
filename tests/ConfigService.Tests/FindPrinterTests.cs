/*
 * Checks the printer search. Found printers combine the network printers the device browses with
 * its USB printers, a blacklist by IP hides one unless hidden printers are asked for, and search,
 * sort and paging shape the list. A second class uses its own fixture, so the printers that
 * auto-add writes to the printer table stay apart from the first class's service.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace ConfigService.Tests
{
    /// <summary>
    /// The stand-in device's browse command reports two network printers and its USB devices two
    /// USB printers.
    /// </summary>
    public class FindPrinterTests : IClassFixture<ConfigServiceProcess>
    {
        /// <summary>
        /// This pipeline tail prints one line per printer with its fields separated by '|'.
        /// Appending it to a command lets the whole list be compared as one string.
        /// </summary>
        const string List = "| ForEach-Object { \"$($_.Name)|$($_.Manufacturer)|$($_.Model)|$($_.Type)|$($_.Hide)\" }";
        private readonly ConfigServiceProcess _service;

        public FindPrinterTests(ConfigServiceProcess service) => _service = service;

        [Fact]
        public void FoundPrintersAreTheDevicesBrowsedAndUsbPrinters()
        {
            var result = _service.Module("Get-MibeZaFindPrinters " + List);

            Assert.Equal("", result.Err);
            // The default list is sorted by name regardless of case, which is why hp_LaserJet
            // comes before a name starting with K. Network and USB printers are mixed in that
            // order, and a USB name joins the model and the manufacturer with a dash.
            Assert.Equal("Brother HL-L2350DW series|Brother|HL-L2350DW series|Tcp|False\n" +
                         "HL-2170W_series-Brother|Brother|HL-2170W_series|Usb|False\n" +
                         "hp_LaserJet_1300-Hewlett-Packard|Hewlett-Packard|hp_LaserJet_1300|Usb|False\n" +
                         "Katja|Kyocera|ECOSYS P2135d|Tcp|False\n", result.Out);
        }

        [Fact]
        public void TheBlacklistHidesAndShowsOne()
        {
            var result = _service.Module(
                "Add-MibeZaFindPrintersBlacklist -IP 192.168.147.31",
                "(Get-MibeZaFindPrinters).Name -join ','",
                "(Get-MibeZaFindPrinters -ShowHidden $true | Where-Object Hide).Name",
                "Remove-MibeZaFindPrintersBlacklist -IP 192.168.147.31",
                "(Get-MibeZaFindPrinters | Where-Object Name -eq Katja).Hide");

            Assert.Equal("", result.Err);
            // Blacklisting hides the printer from the default list and shows it only with
            // -ShowHidden. After removal its Hide is False again, and by the end the
            // discovered-printers file no longer holds it.
            Assert.Equal("Brother HL-L2350DW series,HL-2170W_series-Brother,hp_LaserJet_1300-Hewlett-Packard\nKatja\nFalse\n", result.Out);
            Assert.DoesNotContain("Katja", _service.Device("/var/dalroto/DiscoveredPrinter.json"));
        }

        /// <summary>
        /// Search ignores case, SortBy names a property, and Index and Count page the sorted list.
        /// </summary>
        [Fact]
        public void SearchSortAndPageTheList()
        {
            var result = _service.Module(
                "(Get-MibeZaFindPrinters -Search BROTHER -Ascend $false).Name -join ','",
                "(Get-MibeZaFindPrinters -SortBy Manufacturer -Index 1 -Count 2).Name -join ','");

            Assert.Equal("", result.Err);
            // Searching BROTHER matches both entries that share that manufacturer, whatever the
            // case, and -Ascend $false puts them in descending name order. Sorted by Manufacturer,
            // the two shared-manufacturer entries come first in name order, so Index 1 with Count
            // 2 skips the first of them and takes the second plus the next printer.
            Assert.Equal("HL-2170W_series-Brother,Brother HL-L2350DW series\nHL-2170W_series-Brother,hp_LaserJet_1300-Hewlett-Packard\n", result.Out);
        }
    }

    public class FindPrinterSettingsTests : IClassFixture<ConfigServiceProcess>
    {
        private readonly ConfigServiceProcess _service;

        public FindPrinterSettingsTests(ConfigServiceProcess service) => _service = service;

        /// <summary>
        /// Switching auto-add on starts its loop, which adds every found printer to the printer table.
        /// </summary>
        [Fact]
        public void SettingsRoundTripAndAutoAddAddsTheFoundPrinters()
        {
            var on = _service.Module(
                "Set-MibeZaFindPrintersSettings -IsActive $true -IsAutoAddActive $true",
                "$s = Get-MibeZaFindPrintersSettings; \"$($s.IsActive) $($s.IsAutoAddActive)\"");
            var printers = Path.Combine(_service.DeviceRoot, "var/dalroto/Printer.json");
            // Auto-add runs in the background, so the test polls up to 100 × 100 ms for the
            // printer table file to hold the last printer by name before switching off.
            for (var i = 0; i < 100 && !(File.Exists(printers) && File.ReadAllText(printers).Contains("Katja")); i++)
                Thread.Sleep(100);
            var off = _service.Module(
                "Get-MibeZaFindPrinters",
                "Set-MibeZaFindPrintersSettings -IsActive $false",
                "$s = Get-MibeZaFindPrintersSettings; \"$($s.IsActive) $($s.IsAutoAddActive)\"");

            Assert.Equal("", on.Err + off.Err);
            Assert.Equal("True True\n", on.Out);
            // Names are cut out of the raw JSON at each "PrnName":" and then sorted, so the check
            // does not depend on the file's layout or order. All four found printers must be
            // present.
            Assert.Equal(new[] { "Brother HL-L2350DW series", "HL-2170W_series-Brother", "hp_LaserJet_1300-Hewlett-Packard", "Katja" },
                File.ReadAllText(printers).Split("\"PrnName\":\"").Skip(1).Select(n => n.Split('"')[0]).Order());
            Assert.Equal("False False\n", off.Out);
        }
    }
}
