/*
 * Subnet arithmetic on IP addresses, done byte by byte over GetAddressBytes. The address and the
 * mask must therefore be the same length, which is 4 bytes for IPv4 and 16 for IPv6; otherwise an
 * ArgumentException is thrown. The network and broadcast computations back both the equality
 * checks and the subnet comparison. ParseOrDefault turns text that cannot be parsed into null.
 */
using System;
using System.Net;

namespace BriteLio.Common.Extensions
{
    public static class IpAddressExtensions
    {
        public static IPAddress GetBroadcastAddress(this IPAddress address, IPAddress subnetMask)
        {
            var ipAddressBytes = address.GetAddressBytes();
            var subnetMaskBytes = subnetMask.GetAddressBytes();

            if (ipAddressBytes.Length != subnetMaskBytes.Length)
            {
                throw new ArgumentException("Lengths of IP address and subnet mask do not match.");
            }

            var broadcastAddress = new byte[ipAddressBytes.Length];
            for (var i = 0; i < broadcastAddress.Length; i++)
            {
                broadcastAddress[i] = (byte) (ipAddressBytes[i] | subnetMaskBytes[i] ^ 255);
            }

            return new IPAddress(broadcastAddress);
        }

        public static IPAddress GetNetworkAddress(this IPAddress address, IPAddress subnetMask)
        {
            var ipAddressBytes = address.GetAddressBytes();
            var subnetMaskBytes = subnetMask.GetAddressBytes();

            if (ipAddressBytes.Length != subnetMaskBytes.Length)
            {
                throw new ArgumentException("Lengths of IP address and subnet mask do not match.");
            }

            var broadcastAddress = new byte[ipAddressBytes.Length];
            for (var i = 0; i < broadcastAddress.Length; i++)
            {
                broadcastAddress[i] = (byte) (ipAddressBytes[i] & subnetMaskBytes[i]);
            }

            return new IPAddress(broadcastAddress);
        }

        public static bool IsBroadcastAddress(this IPAddress address, IPAddress subnetMask)
        {
            // The static Equals compares by value, so a different IPAddress instance with the same
            // bytes counts as equal.
            return Equals(address.GetBroadcastAddress(subnetMask), address);
        }

        public static bool IsNetworkAddress(this IPAddress address, IPAddress subnetMask)
        {
            return Equals(address.GetNetworkAddress(subnetMask), address);
        }

        public static bool IsInSameSubnet(this IPAddress first, IPAddress other, IPAddress subnetMask)
        {
            var otherNetworkAddress = other.GetNetworkAddress(subnetMask);
            var firstNetworkAddress = first.GetNetworkAddress(subnetMask);

            return otherNetworkAddress.Equals(firstNetworkAddress);
        }

        /// <summary>
        /// Any exception ends in null, including the one Parse throws for a null string and the one
        /// it throws for malformed text.
        /// </summary>
        public static IPAddress ParseOrDefault(this string address)
        {
            try
            {
                return IPAddress.Parse(address);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
