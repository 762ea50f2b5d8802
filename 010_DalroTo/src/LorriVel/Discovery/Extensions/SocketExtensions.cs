/*
 * Wraps a socket's Begin/End receive pair in a Task that completes with the bytes of one receive.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace DalroTo.LorriVel.Discovery.Extensions
{
    public static class SocketExtensions
    {
        public static Task<IEnumerable<byte>> ReceiveAsync(this Socket socket, CancellationToken ct, SocketFlags socketFlags)
        {
            ct.ThrowIfCancellationRequested();

            byte[] buffer = new byte[10000];
            // The socket travels as the task's state and the task source as the receive state, so
            // the callback can recover both.
            var taskSource = new TaskCompletionSource<IEnumerable<byte>>(socket);

            socket.BeginReceive(buffer, 0, buffer.Length, socketFlags, Callback(ct, buffer), taskSource);
            return taskSource.Task;
        }

        static AsyncCallback Callback(CancellationToken ct, byte[] buffer)
        {
            return (iar) =>
            {
                var tcs = iar.AsyncState as TaskCompletionSource<IEnumerable<byte>>;
                var socket = tcs?.Task.AsyncState as Socket;
                if (socket == null)
                    return;

                try
                {
                    // The token is checked only once the receive ends. Cancellation then faults
                    // the task instead of cancelling it.
                    ct.ThrowIfCancellationRequested();

                    var count = socket.EndReceive(iar);
                    var data = new byte[count];
                    // Only the received count is copied, so the result is never padded to the
                    // 10000-byte buffer.
                    Array.Copy(buffer, data, count);
                    tcs.TrySetResult(data);
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }
            };
        }
    }
}
