using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace DalroTo.LorriVel.Discovery.Backend
{
    class DualCommunicator : UdpCommunicatorBase
    {
        /// <summary>
        /// Binds to one local adapter address and joins the multicast group on it.
        /// </summary>
        public DualCommunicator(IPEndPoint localEndPoint, IPAddress multicastGroup) : base(localEndPoint, multicastGroup)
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

        protected override UdpClient CreateUdpClientReqIntern(IPEndPoint localEndPoint, IPAddress multicastGroup)
        {
            // Binding to the adapter's address ties the socket to that interface. An end point
            // that cannot be bound throws, and CommunicatorCreator then skips that adapter.
            var udpClient = new UdpClient(localEndPoint);
            // Broadcast permits sending to broadcast addresses. DontRoute keeps packets on the
            // directly attached network.
            udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
            udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, 1);
            udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            // The protection level is a Windows socket option; Mono and .NET on Linux refuse it.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                udpClient.Client.SetIPProtectionLevel(IPProtectionLevel.Unrestricted);

            // Lets this socket receive datagrams sent to multicastGroup.
            udpClient.JoinMulticastGroup(multicastGroup, localEndPoint.Address);

            return udpClient;
        }
    }
}
