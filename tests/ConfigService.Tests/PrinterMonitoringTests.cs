using System;
using Xunit;

namespace ConfigService.Tests
{
    /// <summary>
    /// The service reads printers over SNMP on the port of the printer stand-in, which serves a
    /// name, a model, a status and an error state, but no location.
    /// </summary>
    public sealed class SnmpPrinterFixture : IDisposable
    {
        public readonly StandInProcess Printer = new StandInProcess("SnmpPrinter", "18710", "public",
            "1.3.6.1.2.1.1.5.0=Floor2 printer", "1.3.6.1.2.1.25.3.2.1.3.1=Acme Laser 9",
            "1.3.6.1.2.1.25.3.5.1.1.1=int:4", "1.3.6.1.2.1.25.3.5.1.2.1=hex:4800");
        public readonly ConfigServiceProcess Service = new ConfigServiceProcess("Settings__SnmpPort=18710");

        public void Dispose()
        {
            Service.Dispose();
            Printer.Dispose();
        }
    }

    public class PrinterMonitoringTests : IClassFixture<SnmpPrinterFixture>
    {
        private readonly SnmpPrinterFixture _fixture;

        public PrinterMonitoringTests(SnmpPrinterFixture fixture) => _fixture = fixture;

        /// <summary>
        /// Each OID is asked on its own, so the one the printer lacks leaves only Location empty;
        /// the error state's bits (octets 48 00) are noPaper and doorOpen. Asked with a community
        /// the printer does not answer, the printer has no SNMP information.
        /// </summary>
        [Fact]
        public void StatusIsWhatThePrinterServesAndNothingWhenItDoesNotAnswer()
        {
            var result = _fixture.Service.Module(
                "Add-MibeZaPrinter -Id 1 -Name Floor2 -Backend Tcp -Computer 127.0.0.1",
                "$s = Get-MibeZaPrinterSnmpStatus 1",
                "\"$($s.Name)|$($s.Model)|$($s.Location)|$($s.Status)|$($s.Warning)\"",
                "(Get-MibeZaPrinterSnmp -Id 1).UseGlobalSettings",
                "Set-MibeZaSnmpGlobal -EnableGlobalSnmp $true -Community other",
                "Get-MibeZaPrinterSnmpStatus -ID 1");

            Assert.Equal("", result.Err);
            Assert.Equal("Error\nFloor2 printer|Acme Laser 9||PRINTING|NOPAPER, DOOROPEN\nTrue\nNo Snmp Information\n", result.Out);
            Assert.Contains("GET v1 1.3.6.1.2.1.25.3.5.1.2.1\n", _fixture.Printer.Log);
            Assert.Contains("GET v1 1.3.6.1.2.1.1.6.0: noSuchName at 1\n", _fixture.Printer.Log);
        }
    }
}
