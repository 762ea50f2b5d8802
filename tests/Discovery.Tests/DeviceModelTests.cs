using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using DalroTo.LorriVel.Model;
using Xunit;

namespace Discovery.Tests
{
    /// <summary>
    /// The address rules of one device's settings, as the finder checks them before applying.
    /// </summary>
    public class DeviceModelTests
    {
        [Theory]
        [InlineData("10.1.2.3", "255.255.255.0", "10.1.2.1", null)]
        [InlineData("10.1.2", "255.255.255.0", "10.1.2.1", "ERROR_IPV4_ADDRESS_INVALID")]
        [InlineData("10.1.2.255", "255.255.255.0", "10.1.2.1", "ERROR_NETWORK_ADDRESS_IS_BROADCAST")]
        [InlineData("10.1.2.0", "255.255.255.0", "10.1.2.1", "ERROR_NETWORK_ADDRESS_IS_NETWORK")]
        [InlineData("10.1.2.3", "255.255.255.0", "10.1.2.255", "ERROR_NETWORK_GATEWAY_IS_BROADCAST")]
        [InlineData("10.1.2.3", "255.255.255.0", "10.1.2.0", "ERROR_NETWORK_GATEWAY_IS_NETWORK")]
        [InlineData("10.1.2.3", "255.255.255.0", "10.1.2.3", "ERROR_NETWORK_ADDRESS_IS_GATEWAY")]
        [InlineData("10.1.2.3", "255.255.255.0", "10.1.3.1", "ERROR_NETWORK_GATEWAY_IN_DIFFERENT_SUBNET")]
        [InlineData("10.1.2.3", "255.255.0.0", "10.1.3.1", null)]
        [InlineData("10.1.2.3", "255.255.255.0", "", null)]
        public void Address_netmask_and_gateway_must_fit_together(string address, string netmask, string gateway, string error)
        {
            var model = new DeviceItemModel { Physical = "AABBCCDDEE01", Address = address, Netmask = netmask, Gateway = gateway };
            var results = new List<ValidationResult>();

            // Passing true validates every property's attributes, not only the required ones, so
            // the address rules run.
            Validator.TryValidateObject(model, new ValidationContext(model), results, true);

            // Comparing the whole list also proves that a bad row raises exactly one error.
            Assert.Equal(error == null ? new string[0] : new[] { error }, results.Select(r => r.ErrorMessage));
        }
    }
}
