// Stand-in for the PipeMethodCalls package (not served): one call or one reply on the pipe,
// sent as a 4-byte length and the serialized message.
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PipeMethodCalls
{
    public interface IPipeSerializer
    {
        byte[] Serialize(object value);
        object Deserialize(byte[] data, System.Type type);
    }

    internal class PipeMessage
    {
        public string Method;
        public byte[][] Arguments;
        public byte[] Result;
        public string Error;

        public static async Task Write(Stream pipe, IPipeSerializer serializer, PipeMessage message, CancellationToken ct)
        {
            var body = serializer.Serialize(message);
            await pipe.WriteAsync(System.BitConverter.GetBytes(body.Length), 0, 4, ct);
            await pipe.WriteAsync(body, 0, body.Length, ct);
            await pipe.FlushAsync(ct);
        }

        /// <summary>
        /// Null when the other side has closed the pipe.
        /// </summary>
        public static async Task<PipeMessage> Read(Stream pipe, IPipeSerializer serializer, CancellationToken ct)
        {
            var length = await ReadExactly(pipe, 4, ct);
            var body = length == null ? null : await ReadExactly(pipe, System.BitConverter.ToInt32(length, 0), ct);
            return body == null ? null : (PipeMessage)serializer.Deserialize(body, typeof(PipeMessage));
        }

        private static async Task<byte[]> ReadExactly(Stream pipe, int count, CancellationToken ct)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                if ((n = await pipe.ReadAsync(buffer, read, count - read, ct)) == 0)
                {
                    return null;
                }
            }

            return buffer;
        }

        /// <summary>
        /// Mono's pipes do not watch the token, so the wait ends here when it is canceled.
        /// </summary>
        public static async Task Cancelable(Task task, CancellationToken ct)
        {
            var canceled = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            using (ct.Register(() => canceled.TrySetCanceled(ct)))
            {
                await await Task.WhenAny(task, canceled.Task);
            }
        }
    }
}
