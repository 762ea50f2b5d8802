using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DalroTo.Selrolia.Finder.Properties;
using Settings = DalroTo.Selrolia.Finder.Properties.Settings;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace DalroTo.Selrolia.Finder.Communicator
{
    class DualCommunicator : UdpCommunicatorBase
    {
        /// <summary>
        /// Binds to one local adapter address and joins the multicast group on it.
        /// </summary>
        public DualCommunicator(string address, IPAddress multicastGroup) : base(address, multicastGroup)
        {}

        #region ICommunicator

        public override async Task RequestAsync(IEnumerable<byte> data, IPEndPoint dest, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            
            var array = (data as byte[]) ?? data.ToArray();
            var sent = await Client.SendAsync(array.ToArray(), array.Length, dest);

            Console.WriteLine($"Sent Message with {sent} bytes to {dest}.");
        }
        #endregion //ICommunicator

        protected override UdpClient CreateUdpClientReqIntern(string address, IPAddress multicastGroup)
        {
            // An unparsable address throws FormatException, and CommunicatorCreator then skips
            // that adapter.
            var ipAddress = IPAddress.Parse(address);
            
            // Binding to the adapter's address ties the socket to that interface. The port comes
            // from the McRcvPort setting.
            var udpClient = new UdpClient(new IPEndPoint(ipAddress, Settings.Default.McRcvPort));
            // Broadcast permits sending to broadcast addresses. DontRoute keeps packets on the
            // directly attached network.
            udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
            udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, 1);
            udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            udpClient.Client.SetIPProtectionLevel(IPProtectionLevel.Unrestricted);

            // Lets this socket receive datagrams sent to multicastGroup.
            udpClient.JoinMulticastGroup(multicastGroup);

            return udpClient;
        }
    }
}
