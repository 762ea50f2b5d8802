/*
 * Drives the printer cmdlets through one configuration service that all tests of the class share
 * as an xUnit class fixture. Each test checks what the cmdlets print and the print client config
 * the service writes into the device tree. Because the service is shared, a test removes the
 * printers it adds so that they do not stay in the list other tests read.
 */
using System.IO;
using Xunit;

namespace ConfigService.Tests
{
    public class PrinterTests : IClassFixture<ConfigServiceProcess>
    {
        private readonly ConfigServiceProcess _service;

        public PrinterTests(ConfigServiceProcess service) => _service = service;

        /// <summary>
        /// The file is read again on every access, so an assertion after a later Module call sees
        /// the state that call left.
        /// </summary>
        private string ClientConfig => _service.Device("/etc/thnuclnt/thnuclnt.conf");

        [Fact]
        public void ThePrintClientIsConfiguredWithThePrintersAsTheyAreAddedChangedAndRemoved()
        {
            var result = _service.Module(
                "Add-MibeZaPrinter -Name Front -Backend Tcp -Computer 127.0.0.1",
                "Add-MibeZaPrinter -Name Back -Backend Lpr -Computer printer.example -Queue raw",
                "Get-MibeZaPrinter | % { \"printer=$($_.Id) $($_.Name) $($_.Backend) $($_.Computer)\" }",
                "Set-MibeZaPrinter -ById 2 -Name Rear -Driver 'Generic PS'",
                "Set-MibeZaDefaultPrinter -Name Rear",
                "\"default=$((Get-MibeZaDefaultPrinter).Id)\"");

            Assert.Equal("", result.Err);
            Assert.Contains("printer=1 Front Tcp 127.0.0.1\nprinter=2 Back Lpr printer.example\n", result.Out);
            Assert.Contains("default=2\n", result.Out);
            // Setting the default by name stores the printer's id. Rear is the renamed Back with
            // id 2, so the file holds 2 rather than a name.
            Assert.Contains("default_printer = 2\n", ClientConfig);
            // No -TcpPort was given, so port 9100 is written. A driver line appears only for a
            // printer that has a driver set, and the backend is written in lower case.
            Assert.Contains("[printer 1]\nname = Front\nbackend = tcp\nhost = 127.0.0.1\ntcp_port = 9100\n", ClientConfig);
            Assert.Contains("[printer 2]\nname = Rear\ndriver = Generic PS\nbackend = lpr\nhost = printer.example\ntcp_port = 9100\nqueue = raw\n", ClientConfig);

            var removed = _service.Module("Remove-MibeZaPrinter -Name Front", "Get-MibeZaPrinter | % { \"printer=$($_.Id) $($_.Name)\" }");

            // Removing Front leaves Rear with id 2; the remaining printer is not renumbered.
            Assert.Equal("printer=2 Rear\n", removed.Out);
            Assert.DoesNotContain("[printer 1]", ClientConfig);

            _service.Module("Remove-MibeZaAllPrinter");

            Assert.DoesNotContain("[printer", ClientConfig);
            // Removing all printers drops the default line as well as every printer section.
            Assert.DoesNotContain("default_printer", ClientConfig);
        }

        [Fact]
        public void AChangeWithoutAPortKeepsThePrintersPortAndAQueueMayHoldTheCharactersOfLinuxShares()
        {
            var result = _service.Module(
                "Add-MibeZaPrinter -Name Side -Backend Tcp -Computer 127.0.0.1 -TcpPort 9101",
                "Set-MibeZaPrinter -ByName Side -Driver 'Generic PS'",
                "Add-MibeZaPrinter -Name Share -Backend Lpr -Computer printer.example -Queue print-queue_1.x");

            Assert.Equal("", result.Err);
            // The Set call passes no -TcpPort, so the 9101 given at Add is kept instead of the
            // 9100 a new printer gets.
            Assert.Contains("name = Side\ndriver = Generic PS\nbackend = tcp\nhost = 127.0.0.1\ntcp_port = 9101\n", ClientConfig);
            Assert.Contains("queue = print-queue_1.x\n", ClientConfig);
            _service.Module("Remove-MibeZaPrinter -Name Side", "Remove-MibeZaPrinter -Name Share");
        }

        [Fact]
        public void APrinterWithoutANameIsRefusedWithTheModulesText()
        {
            // The name of a single space is refused. The second line counts stored printers whose
            // trimmed name is empty, which shows that the refused add stored nothing.
            var result = _service.Module(
                "try { Add-MibeZaPrinter -Name ' ' -Backend Tcp -Computer 127.0.0.1 -ErrorAction Stop } catch { \"refused: $($_.Exception.Message)\" }",
                "\"blank=$(@(Get-MibeZaPrinter | ? { !$_.Name.Trim() }).Count)\"");

            Assert.Equal("refused: A required value is missing.\nblank=0\n", result.Out);
        }

        [Fact]
        public void AvailableUsbListsThePrintersPluggedIntoTheDevice()
        {
            // An empty file under dev/lp/by-path in the device root is enough for the listing. The
            // expected manufacturer, model and device path all follow from the file name:
            // usb-Canon_iP3600_series_1576E0 gives Canon and iP3600_series.
            var port = Path.Combine(_service.DeviceRoot, "dev/lp/by-path/usb-Canon_iP3600_series_1576E0");
            File.WriteAllText(port, "");

            var result = _service.Module("Get-MibeZaAvailableUSB | % { \"usb=$($_.Manufacturer) $($_.Model) $($_.Device)\" }");

            Assert.Equal("", result.Err);
            Assert.Contains("usb=Canon iP3600_series /dev/lp/by-path/usb-Canon_iP3600_series_1576E0\n", result.Out);
        }
    }
}
