/*
 * Disposable channel that receives raw byte payloads and sends bytes to a destination end point,
 * each cancellable by token.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace DalroTo.LorriVel.Discovery.Backend
{
    public interface ICommunicator : IDisposable
    {
        Task<IEnumerable<byte>> ReceiveAsync(CancellationToken ct);
        Task RequestAsync(IEnumerable<byte> data, IPEndPoint dest, CancellationToken token);
    }
}
