/*
 * A disposable byte channel that sends a byte sequence to a given IP endpoint and receives byte
 * sequences asynchronously, with a cancellation token on both calls.
 */
namespace DalroTo.MibeZa.Finder.Discovery.Backend;

using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;


interface ICommunicator : IDisposable {
    Task<IEnumerable<byte>> ReceiveAsync(CancellationToken ct);
    Task RequestAsync(IEnumerable<byte> data, IPEndPoint dest, CancellationToken token);
}
