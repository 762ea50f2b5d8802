using System.Net;

namespace DalroTo.LorriVel.Discovery.Extensions
{
    /// <summary>
    /// IPv4 addresses as numbers, so a range of addresses can be counted and walked.
    /// </summary>
    public static class IpAddressExtensions
    {
        /// <summary>
        /// The address bytes read in network order: 10.0.0.1 gives 167772161.
        /// </summary>
        public static long GetQuantifiedNumber(this IPAddress address)
        {
            long number = 0;
            foreach (var b in address.GetAddressBytes())
                number = number << 8 | b;
            return number;
        }

        public static IPAddress FromQuantifiedNumber(this long number)
        {
            return new IPAddress(new[] { (byte)(number >> 24), (byte)(number >> 16), (byte)(number >> 8), (byte)number });
        }
    }
}
