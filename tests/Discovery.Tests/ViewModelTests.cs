/*
 * Each test builds its view models directly. The interface test writes to a fresh temporary path,
 * reads it back through a second provider to prove the choice was stored, and deletes the file at
 * the end.
 */
using System.IO;
using System.Linq;
using System.Net;
using DalroTo.LorriVel.Backend;
using DalroTo.LorriVel.Discovery.Manager;
using DalroTo.LorriVel.Model;
using DalroTo.LorriVel.ViewModel;
using DalroTo.LorriVel.ViewModel.Interfaces;
using Xunit;

namespace Discovery.Tests
{
    /// <summary>
    /// The finder's view models where they need no WPF (WPF does not run here): a device row's
    /// commands and checks, the discovery options and the end points they give, and the
    /// interface choice as the options page stores it.
    /// </summary>
    public class ViewModelTests
    {
        static DeviceItemViewModel Device() => new DeviceItemViewModel { Physical = "AABBCCDDEE01", Address = "10.1.2.3", Netmask = "255.255.255.0", Gateway = "10.1.2.1" };

        [Fact]
        public void A_device_row_raises_identify_with_its_MAC_and_apply_with_itself()
        {
            var device = Device();
            string identified = null;
            IDeviceItemViewModel applied = null;
            device.IdentifyEvent += mac => identified = mac;
            device.ApplyCfgEvent += d => applied = d;

            // Both commands run with a null parameter; the row itself supplies its MAC and itself
            // to the handlers.
            device.IdentifyCmd.Execute(null);
            device.ApplyOneCmd.Execute(null);

            Assert.Equal("AABBCCDDEE01", identified);
            Assert.Same(device, applied);
        }

        [Fact]
        public void Apply_is_offered_only_for_a_valid_writable_device()
        {
            var device = Device();
            Assert.True(device.IsApplyEnabled);

            device.Gateway = "10.1.3.1";
            Assert.False(device.IsApplyEnabled);
            Assert.All(new[] { "Address", "Netmask", "Gateway" }, p => Assert.Contains("ERROR_NETWORK_GATEWAY_IN_DIFFERENT_SUBNET", device.GetErrors(p).Cast<string>()));

            device.Gateway = "10.1.2.1";
            Assert.True(device.HasNoErrors);
            device.IsReadOnly = true;
            // Once the errors are cleared, setting the row read-only is enough to turn apply off.
            Assert.False(device.IsApplyEnabled);
        }

        [Fact]
        public void The_range_keeps_head_below_tail_and_is_probed_through_its_tail()
        {
            var discovery = new DiscoveryViewModel { UseRange = true, RangeHead = "10.0.0.1", RangeTail = "10.0.0.3" };
            Assert.Equal(3ul, discovery.Range);
            var targets = new RemoteEndPointEnumerationCreator().Create(discovery, IPAddress.Parse("239.255.18.201")).Select(e => e.Address.ToString());
            // The targets list the multicast group and the broadcast address first, then every
            // address of the range in order.
            Assert.Equal(new[] { "239.255.18.201", "255.255.255.255", "10.0.0.1", "10.0.0.2", "10.0.0.3" }, targets);

            discovery.RangeHead = "10.0.0.9";
            // Moving the head past the tail pulls the tail up to the head, so the range becomes
            // one address instead of going negative.
            Assert.Equal("10.0.0.9", discovery.RangeTail);
            Assert.Equal(1ul, discovery.Range);
        }

        [Fact]
        public void A_timeout_out_of_range_is_an_error_on_Timeout_and_text_becomes_5()
        {
            var discovery = new DiscoveryViewModel { Timeout = "61" };
            Assert.NotEmpty(discovery.GetErrors("Timeout"));

            discovery.Timeout = "soon";
            // Text that is not a number is replaced by 5 and leaves no error, whereas 61 was
            // flagged as out of range.
            Assert.Equal("5", discovery.Timeout);
            Assert.True(discovery.HasNoErrors);
        }

        [Fact]
        public void An_interface_switched_off_is_stored_and_no_longer_sends()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var provider = new NetIfaceConfigurationProvider(new NetIfaceConfigurationBackend { Path = path });
            var loopback = provider.MergedConfigurations.Single(c => c.Address == "127.0.0.1");
            Assert.True(loopback.Active);
            // An active loopback entry gives a local end point on port 18202.
            Assert.Contains(new IPEndPoint(IPAddress.Loopback, 18202), new LocalEndPointEnumerationCreator(provider).Create());

            // What the options page's persist command stores: the switched-off entries.
            loopback.Active = false;
            // Assigning the property stores the list at the backend's path; the provider built
            // below reads it back from there.
            provider.PersistedConfigurations = new[] { loopback };

            var reread = new NetIfaceConfigurationProvider(new NetIfaceConfigurationBackend { Path = path });
            Assert.False(reread.MergedConfigurations.Single(c => c.Address == "127.0.0.1").Active);
            // Once loopback is stored as inactive, it gives no local end point at all.
            Assert.DoesNotContain(new LocalEndPointEnumerationCreator(reread).Create(), e => IPAddress.IsLoopback(e.Address));
            File.Delete(path);
        }
    }
}
