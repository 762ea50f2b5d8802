/*
 * Checks the cloud settings that the service runs as tasks, and each script waits up to thirty
 * seconds for the task result before any file is inspected. Saving a proxy must reach the device's
 * environment file while keeping the lines already in it. Switching the gateway client's cloud
 * management on and off must rewrite its defaults file, and switching it on must also log a
 * systemctl start.
 */
using System.IO;
using Xunit;

namespace ConfigService.Tests
{
    public class CloudTests : IClassFixture<ConfigServiceProcess>
    {
        private readonly ConfigServiceProcess _service;

        public CloudTests(ConfigServiceProcess service) => _service = service;

        [Fact]
        public void TheCloudProxyIsSavedAsATaskIntoTheDevicesEnvironment()
        {
            // Writing a line first shows that saving the proxy adds the http_proxy and https_proxy
            // lines rather than replacing the whole file.
            File.WriteAllText(Path.Combine(_service.DeviceRoot, "etc/environment"), "LANG=C.UTF-8\n");
            var result = _service.Module(
                "$r = Set-MibeZaCloudProxy -IsActive $true -Address proxy.example -TcpPort 3128",
                "$t = Get-MibeZaTaskResult -TaskId $r.TaskId -TimeOut 00:00:30",
                "\"task=$($t.HasCompleted) $($t.HasFailed)\"",
                "$p = Get-MibeZaCloudProxy",
                "\"proxy=$($p.IsActive) $($p.Host) $($p.Port)\"");

            Assert.Equal("", result.Err);
            Assert.Contains("task=True False\n", result.Out);
            Assert.Contains("proxy=True proxy.example 3128\n", result.Out);
            Assert.Contains("http_proxy=http://proxy.example:3128\nhttps_proxy=http://proxy.example:3128", _service.Device("/etc/environment"));
            Assert.Contains("LANG=C.UTF-8", _service.Device("/etc/environment"));
        }

        [Fact]
        public void EzeepCloudManagementIsATaskThatEnablesAndStartsTheGatewayClient()
        {
            var result = _service.Module(
                "$r = Set-MibeZaEzeepCloudManagement -IsActive $true",
                "$t = Get-MibeZaTaskResult -TaskId $r.TaskId -TimeOut 00:00:30",
                "\"task=$($t.HasCompleted) $($t.HasFailed)\"");

            Assert.Equal("", result.Err);
            Assert.Contains("task=True False\n", result.Out);
            Assert.StartsWith("ENABLED=true", _service.Device("/etc/default/ezhubgwclient"));
            // Device commands show up in the service's log as a path and its quoted arguments, so
            // the start of the gateway client is checked there rather than on the device tree.
            Assert.Contains("path = systemctl, argsQuoted = start ezhubgwclient", _service.Log);

            // The defaults file is reset to a single comment line, so finding ENABLED=false
            // afterwards shows that switching off writes the line itself rather than relying on an
            // existing one.
            File.WriteAllText(Path.Combine(_service.DeviceRoot, "etc/default/ezhubgwclient"), "# gateway client\n");
            var off = _service.Module(
                "$r = Set-MibeZaEzeepCloudManagement -IsActive $false",
                "$t = Get-MibeZaTaskResult -TaskId $r.TaskId -TimeOut 00:00:30",
                "\"task=$($t.HasCompleted) $($t.HasFailed)\"");
            Assert.Contains("task=True False\n", off.Out);
            Assert.Contains("ENABLED=false", _service.Device("/etc/default/ezhubgwclient"));
        }
    }
}
