/*
 * Starts a reboot and a factory reset through the module. The test checks that the service logged
 * both device commands and that the HTTP system status then reports a restart.
 */
using Xunit;

namespace ConfigService.Tests
{
    public class RebootTests : IClassFixture<ConfigServiceProcess>
    {
        private readonly ConfigServiceProcess _service;

        public RebootTests(ConfigServiceProcess service) => _service = service;

        [Fact]
        public void RebootAndFactoryResetReachTheDeviceCommands()
        {
            // The sleep gives the commands time to reach the log before the log is read.
            var result = _service.Module("Start-MibeZaReboot", "Start-MibeZaFactoryReset", "Start-Sleep -Milliseconds 500");

            Assert.Equal("", result.Err);
            Assert.Contains("path = reboot,", _service.Log);
            Assert.Contains($"path = {_service.DeviceRoot}/sbin/reset2defaults,", _service.Log);
            Assert.Contains("\"isRestarting\":true", _service.Http.GetStringAsync("App/GetSystemStatus").Result);
        }
    }
}
