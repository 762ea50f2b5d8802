/*
 * Reads the versions through the module and the system status over HTTP, and checks both against
 * the values the device holds.
 */
using System.Text.Json;
using Xunit;

namespace ConfigService.Tests
{
    public class SystemTests : IClassFixture<ConfigServiceProcess>
    {
        private readonly ConfigServiceProcess _service;

        public SystemTests(ConfigServiceProcess service) => _service = service;

        [Fact]
        public void VersionsAndSystemStatusAreWhatTheDeviceHolds()
        {
            var result = _service.Module("$v = Get-MibeZaVersions", "\"$($v.Firmware) $($v.PersonalPrinting) $($v.DalroToClient) $($v.EzeepClient)\"");
            var status = JsonDocument.Parse(_service.Http.GetStringAsync("App/GetSystemStatus").Result).RootElement;

            Assert.Equal("", result.Err);
            Assert.Equal("3.2.1 1.4.0 2.0.7 1.9.2\n", result.Out);
            Assert.Equal("3.2.1", status.GetProperty("firmware").GetString());
            // No reboot was started on this service, so the status must not report a restart.
            Assert.False(status.GetProperty("isRestarting").GetBoolean());
        }
    }
}
