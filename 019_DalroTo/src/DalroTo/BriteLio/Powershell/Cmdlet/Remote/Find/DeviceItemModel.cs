/*
 * Holds a device's physical identifier plus address, netmask and gateway strings, and checks them
 * as an IValidatableObject. Validation parses the three strings and reports each one that fails to
 * parse. It runs the network checks only when all three parsed, so every later check works on
 * non-null values.
 */
using System.Collections.Generic;
using BriteLio.Common.Extensions;
using DalroTo.LorriVel.Discovery.Manager;
using DalroTo.LorriVel.Discovery.Extensions;
using System.ComponentModel.DataAnnotations;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Find
{
    internal class DeviceItemModel : IDeviceItemModel, IValidatableObject
    {
        public DeviceItemModel(string physical, string address, string netmask, string gateway)
        {
            Physical = physical;
            Address = address;
            Netmask = netmask;
            Gateway = gateway;
        }

        public string Physical { get; }

        public string Address { get; }

        public string Netmask { get; }

        public string Gateway { get; }

        /// <summary>
        /// This is a lazy iterator, so no check runs until the results are enumerated. One call can
        /// return several results, each naming the members it concerns.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // A blank address or netmask yields no results at all, so a device with no address set
            // passes. A blank gateway does not trigger this early exit.
            bool hasAddress = !string.IsNullOrWhiteSpace(Address), hasNetmask = !string.IsNullOrWhiteSpace(Netmask);
            if (!hasAddress || !hasNetmask)
            {
                yield break;
            }

            var address = Address.ParseOrDefault(); 
            var netmask = Netmask.ParseOrDefault();
            var gateway = Gateway.ParseOrDefault();
            // Each parse failure is reported separately. For example, an unparsable address and an
            // unparsable gateway give two results before the stop below.
            if (address == null)
            {
                yield return new ValidationResult("ERROR_ADDRESS_IS_INVALID", new[] { nameof(Address) });
            }

            if (netmask == null)
            {
                yield return new ValidationResult("ERROR_NETMASK_IS_INVALID", new[] { nameof(Netmask) });
            }
            
            if (gateway == null)
            {
                yield return new ValidationResult("ERROR_GATEWAY_IS_INVALID", new[] { nameof(Gateway) });
            }

            // The remaining checks use all three parsed values, so they are skipped once any parse
            // failed.
            if (address == null || netmask == null || gateway == null)
            {
                yield break;
            }

            if (address.IsBroadcastAddress(netmask))
            {
                yield return new ValidationResult("ERROR_NETWORK_ADDRESS_IS_BROADCAST", new[] { nameof(Address), nameof(Netmask) });
            }

            if (address.IsNetworkAddress(netmask))
            {
                yield return new ValidationResult("ERROR_NETWORK_ADDRESS_IS_NETWORK", new[] { nameof(Address), nameof(Netmask) });
            }

            if (gateway.IsBroadcastAddress(netmask))
            {
                yield return new ValidationResult("ERROR_NETWORK_GATEWAY_IS_BROADCAST", new[] { nameof(Netmask), nameof(Gateway) });
            }
            
            if (gateway.IsNetworkAddress(netmask))
            {
                yield return new ValidationResult("ERROR_NETWORK_GATEWAY_IS_NETWORK", new[] { nameof(Netmask), nameof(Gateway) });
            }

            // These checks are independent and none stops the others, so one input can yield
            // several results.
            if (address.Equals(gateway))
            {
                yield return new ValidationResult("ERROR_NETWORK_ADDRESS_IS_GATEWAY", new[] { nameof(Address), nameof(Gateway) });
            }

            if (!address.IsInSameSubnet(gateway, netmask))
            {
                yield return new ValidationResult("ERROR_NETWORK_GATEWAY_IN_DIFFERENT_SUBNET", new[] { nameof(Address), nameof(Netmask), nameof(Gateway) });
            }
        }
    }
}
