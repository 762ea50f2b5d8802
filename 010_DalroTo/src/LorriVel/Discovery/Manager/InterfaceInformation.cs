using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace DalroTo.LorriVel.Discovery.Manager
{
    /// <summary>
    /// One IPv4 address of a local network interface, the address discovery is sent from.
    /// </summary>
    public class InterfaceInformation
    {
        public string Name { get; private set; }

        public string Description { get; private set; }

        public string PhysicalAddress { get; private set; }

        public IPAddress IpAddress { get; private set; }

        /// <summary>
        /// Every IPv4 address of every interface of this machine, loopback included; an
        /// interface with two addresses gives two entries.
        /// </summary>
        public static IEnumerable<InterfaceInformation> GetAll()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses
                    .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                    .Select(a => new InterfaceInformation
                    {
                        Name = n.Name,
                        Description = n.Description,
                        PhysicalAddress = n.GetPhysicalAddress().ToString(),
                        IpAddress = a.Address
                    }))
                .ToArray();
        }

        /// <summary>
        /// Keeps the interfaces named by physical address (with or without ':' or '-') or by
        /// name; with none named, keeps all.
        /// </summary>
        public static IEnumerable<InterfaceInformation> Filter(IEnumerable<InterfaceInformation> interfaces, IEnumerable<string> accepted)
        {
            var names = accepted.ToArray();
            if (names.Length == 0)
                return interfaces;

            var physicals = names.Select(NormalisePhysical).ToArray();
            return interfaces.Where(i => names.Contains(i.Name) || physicals.Contains(NormalisePhysical(i.PhysicalAddress)));
        }

        private static string NormalisePhysical(string physical)
        {
            return physical.Replace(":", "").Replace("-", "").ToUpperInvariant();
        }
    }
}
