/*
 * Starts two hub device processes on separate loopback addresses and drives the built module
 * through pwsh scripts to check LAN discovery. One test times Find-MibeZaDevices under a 2 second
 * request timeout and checks that both hubs are reported. The other changes one hub's temporary
 * network config, has an invalid netmask refused for the other, and reads both back through
 * discovery. Each script tags its output lines ("ms=", "hub=", "refused:") so the assertions can
 * pick them out of standard output.
 */
using System.Linq;
using Discovery.Tests;
using Xunit;

namespace PowerShellModule.Tests
{
    /// <summary>
    /// The module's LAN discovery against two hub stand-ins, on the module's discovery settings.
    /// </summary>
    public class FindDevicesTests
    {
        [Fact]
        public void FindListsBothHubsAndEndsAfterTheTimeout()
        {
            // The using blocks keep both hub processes running for the whole pwsh script and
            // dispose of them after the assertions.
            using (new HubDeviceProcess("AA-BB-CC-DD-EE-01", "127.0.0.11", "hub1"))
            using (new HubDeviceProcess("AA-BB-CC-DD-EE-02", "127.0.0.12", "hub2"))
            {
                var lines = Pwsh.Run(string.Join("\n",
                    "Set-MibeZaRequestTimeout 2",
                    "$watch = [Diagnostics.Stopwatch]::StartNew()",
                    "$found = Find-MibeZaDevices",
                    "\"ms=$([int]$watch.Elapsed.TotalMilliseconds)\"",
                    "$found | Sort-Object Physical | ForEach-Object { \"hub=$($_.Physical) $($_.Address) $($_.Hostname)\" }"))
                    .Out.Split('\n');

                // With a 2 s timeout, the lower bound of 1900 ms shows discovery waited out close
                // to the whole timeout instead of returning on the first answer.
                Assert.InRange(int.Parse(lines.Single(l => l.StartsWith("ms=")).Substring(3)), 1900, 4500);
                // Sort-Object Physical fixes the order. The MAC "AA-BB-CC-DD-EE-01" comes back as
                // AABBCCDDEE01 and the hostname hub1 as HUB1.
                Assert.Equal(new[] { "hub=AABBCCDDEE01 127.0.0.11 HUB1", "hub=AABBCCDDEE02 127.0.0.12 HUB2" }, lines.Where(l => l.StartsWith("hub=")));
            }
        }

        [Fact]
        public void SetTemporaryConfigChangesThatHubAndRefusesAnInvalidNetmask()
        {
            using (var hub1 = new HubDeviceProcess("AA-BB-CC-DD-EE-01", "127.0.0.11", "hub1"))
            using (var hub2 = new HubDeviceProcess("AA-BB-CC-DD-EE-02", "127.0.0.12", "hub2"))
            {
                var lines = Pwsh.Run(string.Join("\n",
                    "Set-MibeZaRequestTimeout 1",
                    "Set-MibeZaTemporaryNetworkConfig -MacAddress AABBCCDDEE01 -IpAddress 127.0.0.21 -Netmask 255.255.255.0 -Gateway 127.0.0.1",
                    "try { Set-MibeZaTemporaryNetworkConfig -MacAddress AABBCCDDEE02 -IpAddress 127.0.0.22 -Netmask 255.255.255.999 -Gateway 127.0.0.1 -ErrorAction Stop } catch { \"refused: $($_.Exception.Message)\" }",
                    "Find-MibeZaDevices | Sort-Object Physical | ForEach-Object { \"hub=$($_.Physical) $($_.Address) $($_.Netmask) $($_.Gateway)\" }"))
                    .Out.Split('\n');

                Assert.Contains("refused: ERROR_NETMASK_IS_INVALID", lines);
                // hub2 still reports the values it had before the call, so the refused call
                // changed nothing on it.
                Assert.Equal(new[] { "hub=AABBCCDDEE01 127.0.0.21 255.255.255.0 127.0.0.1", "hub=AABBCCDDEE02 127.0.0.12 255.0.0.0 127.0.0.254" }, lines.Where(l => l.StartsWith("hub=")));
                Assert.True(hub1.Logged("configured"));
                // No "configured" entry on hub2 means the bad netmask was refused before any
                // request reached that hub.
                Assert.False(hub2.Logged("configured"));
            }
        }
    }
}
