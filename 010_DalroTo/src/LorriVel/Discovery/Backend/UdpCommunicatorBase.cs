/*
 * Base for UDP communicators: a subclass supplies the configured UdpClient and its own send, while
 * this class owns receive and disposal. Receives run through SocketExtensions and TplExtensions,
 * and any failure becomes an empty payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using DalroTo.LorriVel.Discovery.Extensions;

namespace DalroTo.LorriVel.Discovery.Backend
{
    public abstract class UdpCommunicatorBase : ICommunicator
    {
        #region ICommunicator

        public abstract Task RequestAsync(IEnumerable<byte> data, IPEndPoint dest, CancellationToken token);

        #endregion // ICommunicator

        protected UdpClient Client { get; set; }

        public UdpCommunicatorBase(IPEndPoint localEndPoint, IPAddress multicastGroup)
        {
            // The abstract factory is called from the base constructor, so the override runs
            // before any subclass constructor body and must not rely on subclass fields.
            Client = CreateUdpClientReqIntern(localEndPoint, multicastGroup);
        }

        #region Internal impl.

        protected abstract UdpClient CreateUdpClientReqIntern(IPEndPoint localEndPoint, IPAddress multicastGroup);

        #endregion // Internal impl.

        public void Dispose()
        {
            Client?.Client.Dispose();
        }

        public async Task<IEnumerable<byte>> ReceiveAsync(CancellationToken ct)
        {
            try
            {
                // Partial is a Windows receive flag; .NET on Linux refuses it, so elsewhere none is given.
                var flags = Environment.OSVersion.Platform == PlatformID.Win32NT ? SocketFlags.Partial : SocketFlags.None;
                return await TplExtensions.RunWithCancellation(SocketExtensions.ReceiveAsync(Client.Client, ct, flags), ct);
            }
            catch (Exception)
            {
                // Cancellation and socket errors both end here, so callers cannot tell them apart
                // from an empty datagram.
                return Enumerable.Empty<byte>();
            }
        }
    }
}
