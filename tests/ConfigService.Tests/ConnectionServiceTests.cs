/*
 * Checks the print client settings against the file they are saved to on the device. The
 * connection service settings, the print defaults and the adjusted username each round-trip
 * through their get and set commands and land in thnuclnt.conf. An active connection service
 * without an auth key is refused. The second test shows that the connection test's answer follows
 * a status file the test writes under the device root.
 */
using System.IO;
using Xunit;

namespace ConfigService.Tests
{
    public class ConnectionServiceTests : IClassFixture<ConfigServiceProcess>
    {
        private readonly ConfigServiceProcess _service;

        public ConnectionServiceTests(ConfigServiceProcess service) => _service = service;

        [Fact]
        public void ConnectionServiceAndPrintDefaultsRoundTripIntoThePrintClientConfig()
        {
            var result = _service.Module(
                "$c = Get-MibeZaDalroToConSvcConfig",
                "$c.IsActive = $true; $c.Address = 'cs.example'; $c.ClientId = 7; $c.AuthKey = 42",
                "$c | Set-MibeZaDalroToConSvcConfig",
                "$c = Get-MibeZaDalroToConSvcConfig",
                "\"con=$($c.IsActive) $($c.Address) $($c.Port) $($c.ClientId) $($c.AuthKey)\"",
                "Set-MibeZaDalroToConfig -Port 4010 -EnableBandwidthControl $true -BandwidthControl 100 -WriteTimeout 30",
                "$d = Get-MibeZaDalroToConfig",
                "\"def=$($d.Port) $($d.EnableBandwidthControl) $($d.BandwidthControl) $($d.WriteTimeout)\"",
                "Set-MibeZaAdjustUsername -Username 'user@example' -Enabled $true",
                "$u = Get-MibeZaAdjustUsername",
                "\"user=$($u.Username) $($u.Enabled)\"",
                "$c.AuthKey = $null",
                "try { $c | Set-MibeZaDalroToConSvcConfig -ErrorAction Stop } catch { \"refused: $($_.Exception.Message)\" }");

            Assert.Equal("", result.Err);
            Assert.Contains("con=True cs.example 4001 7 42\n", result.Out);
            Assert.Contains("def=4010 True 100 30\n", result.Out);
            Assert.Contains("user=user@example True\n", result.Out);
            Assert.Contains("refused: The connection service is active but its settings are incomplete.\n", result.Out);
            var config = _service.Device("/etc/thnuclnt/thnuclnt.conf");
            Assert.Contains("port = 4010\nbandwidth = 100\nwrite_timeout = 30\nadjust_username = user@example\n", config);
            // The connection service values sit in their own [connection_service] section of the
            // same file.
            Assert.Contains("[connection_service]\nenabled = yes\naddress = cs.example\nport = 4001\nclient_id = 7\nauth_key = 42\n", config);
        }

        [Fact]
        public void TheConnectionTestShowsThePrintClientsStatusAsItChanges()
        {
            var down = _service.Module(
                "$c = Get-MibeZaDalroToConSvcConfig",
                "$c.IsActive = $true; $c.Address = 'cs.example'; $c.ClientId = 1; $c.AuthKey = 2",
                "$c | Set-MibeZaDalroToConSvcConfig",
                "Get-MibeZaDalroToConSvcConfigTest");
            // The status is read from this path. Before the file exists the test reports the
            // service as down, and writing "connected" into it changes the answer.
            var socket = Path.Combine(_service.DeviceRoot, "var/run/thnuclntd/cs/socket");
            Directory.CreateDirectory(Path.GetDirectoryName(socket));
            File.WriteAllText(socket, "connected\n");
            var connected = _service.Module("Get-MibeZaDalroToConSvcConfigTest");

            Assert.Equal("The connection service is down.\n", down.Out);
            Assert.Equal("The connection service is connected.\n", connected.Out);
        }
    }
}
