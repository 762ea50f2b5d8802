/*
 * Runs discovery, configuration and identification through DiscoveryManager against hub processes
 * on loopback. Each test starts its own hubs and disposes them at its end. Discover collects every
 * result that one run reports and returns them when DiscoverAsync finishes, which the one-second
 * Timeout bounds.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using DalroTo.LorriVel.Discovery.Manager;
using DalroTo.LorriVel.ViewModel;
using Xunit;

namespace Discovery.Tests
{
    /// <summary>
    /// Discover, configure and identify through the discovery library against two hub stand-ins:
    /// requests to the finder's group and to broadcast on 18211, answers to 18212 (the module's
    /// tests, which may run at the same time, use the shipped 18201).
    /// </summary>
    public class DiscoveryJobTests
    {
        /// <summary>
        /// The multicast group for requests; Manager() sets it on every manager it makes.
        /// </summary>
        static readonly IPAddress Group = IPAddress.Parse("239.255.18.201");
        static readonly IPEndPoint[] Remote = { new IPEndPoint(Group, 18211), new IPEndPoint(IPAddress.Broadcast, 18211) };
        static readonly IPEndPoint[] Local = { new IPEndPoint(IPAddress.Loopback, 18212) };

        /// <summary>
        /// Timeout 1 keeps each run short; the first test expects a run to take between 900 and
        /// 5000 ms.
        /// </summary>
        static DiscoveryManager Manager() => new DiscoveryManager { MulticastAdrReq = Group, Timeout = 1 };

        static async Task<List<DiscoveryManagerResult>> Discover()
        {
            var manager = Manager();
            var results = new List<DiscoveryManagerResult>();
            // The handler locks the list because results can be added while DiscoverAsync still
            // runs.
            manager.ResultReceived += (s, r) => { lock (results) results.Add(r); };
            await manager.DiscoverAsync(Remote, Local);
            return results;
        }

        [Fact]
        public async Task Discover_lists_each_hub_once_and_ends_after_the_timeout()
        {
            // One MAC is written with dashes and the other with colons; both must come back as
            // twelve hex digits without separators.
            using (new HubDeviceProcess("AA-BB-CC-DD-EE-01", "127.0.0.11", "hub1", 18211))
            using (new HubDeviceProcess("AA:BB:CC:DD:EE:02", "127.0.0.12", "hub2", 18211))
            {
                var manager = Manager();
                var results = new List<DiscoveryManagerResult>();
                var status = new List<bool>();
                manager.ResultReceived += (s, r) => { lock (results) results.Add(r); };
                manager.StatusChanged += (s, e) => status.Add(e.IsWorking);
                var watch = Stopwatch.StartNew();
                await manager.DiscoverAsync(Remote, Local);

                Assert.InRange(watch.ElapsedMilliseconds, 900, 5000);
                // StatusChanged fires exactly twice: working, then idle.
                Assert.Equal(new[] { true, false }, status);
                // Requests go to both the group and broadcast, so a hub can answer more than once.
                // Results are therefore grouped by MAC and the first one is taken.
                var hubs = results.GroupBy(r => r.Physical).ToDictionary(g => g.Key, g => g.First());
                Assert.Equal(new[] { "AABBCCDDEE01", "AABBCCDDEE02" }, hubs.Keys.OrderBy(k => k));
                var hub1 = hubs["AABBCCDDEE01"];
                Assert.Equal(new[] { "127.0.0.11", "255.0.0.0", "HUB1", "127.0.0.254" }, new[] { hub1.Address, hub1.Netmask, hub1.Hostname, hub1.Gateway });
                Assert.False(hub1.IsReadOnly);
                Assert.Equal("unknown", hub1.Version);
                Assert.Equal("127.0.0.12", hubs["AABBCCDDEE02"].Address);
            }
        }

        [Fact]
        public async Task Configure_changes_only_the_hub_with_that_MAC()
        {
            using (var hub1 = new HubDeviceProcess("AA-BB-CC-DD-EE-01", "127.0.0.11", "hub1", 18211))
            using (new HubDeviceProcess("AA-BB-CC-DD-EE-02", "127.0.0.12", "hub2", 18211))
            {
                // The device list hands its row view model to the manager, with the MAC as discovery reported it.
                var device = new DeviceItemViewModel { Physical = "AABBCCDDEE01", Address = "127.0.0.21", Netmask = "255.255.255.0", Gateway = "127.0.0.1" };
                await Manager().ConfigureAsync(Remote, Local, new[] { device });
                // WaitFor polls the hub's log for about ten seconds, so the check does not run
                // before the hub has handled the request.
                Assert.True(hub1.WaitFor("configured"));

                var addresses = (await Discover()).ToLookup(r => r.Physical, r => r.Address + "/" + r.Netmask + "/" + r.Gateway);
                Assert.Equal("127.0.0.21/255.255.255.0/127.0.0.1", addresses["AABBCCDDEE01"].First());
                // The second hub keeps its own values, which shows the request was matched by MAC
                // and not applied to every hub listening.
                Assert.Equal("127.0.0.12/255.0.0.0/127.0.0.254", addresses["AABBCCDDEE02"].First());
            }
        }

        [Fact]
        public async Task Identify_reaches_only_the_hub_with_that_MAC()
        {
            using (var hub1 = new HubDeviceProcess("AA-BB-CC-DD-EE-01", "127.0.0.11", "hub1", 18211))
            using (var hub2 = new HubDeviceProcess("AA-BB-CC-DD-EE-02", "127.0.0.12", "hub2", 18211))
            {
                await Manager().IdentifyAsync(Remote, Local, "AABBCCDDEE02");
                Assert.True(hub2.WaitFor("identify"));
                // The pause gives hub1 time to log a request it should not have handled before the
                // test asserts that none arrived.
                await Task.Delay(300);
                Assert.False(hub1.Logged("identify"));
            }
        }
    }
}
