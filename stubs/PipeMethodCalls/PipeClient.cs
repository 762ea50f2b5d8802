// Stand-in for the PipeMethodCalls package (not served): calls the methods of T that a PipeServer
// serves on a named pipe, one call at a time.
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace PipeMethodCalls
{
    public class PipeClient<T> where T : class
    {
        private readonly IPipeSerializer serializer_;
        private readonly NamedPipeClientStream pipe_;
        private readonly SemaphoreSlim oneCall_ = new SemaphoreSlim(1, 1);
        private Action<string> log_ = _ => { };

        public PipeClient(IPipeSerializer serializer, string pipeName)
        {
            serializer_ = serializer;
            pipe_ = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
        }

        public void SetLogger(Action<string> log) => log_ = log;

        public Task ConnectAsync(CancellationToken ct = default) => PipeMessage.Cancelable(pipe_.ConnectAsync(ct), ct);

        public async Task<TResult> InvokeAsync<TResult>(Expression<Func<T, TResult>> call, CancellationToken ct = default)
        {
            return (TResult)await Invoke((MethodCallExpression)call.Body, typeof(TResult), ct);
        }

        public Task InvokeAsync(Expression<Action<T>> call, CancellationToken ct = default)
        {
            return Invoke((MethodCallExpression)call.Body, null, ct);
        }

        private async Task<object> Invoke(MethodCallExpression call, Type resultType, CancellationToken ct)
        {
            var message = new PipeMessage
            {
                Method = call.Method.Name,
                Arguments = call.Arguments.Select(a => serializer_.Serialize(Expression.Lambda(a).Compile().DynamicInvoke())).ToArray()
            };

            // Calls wait here so that only one round trip is on the pipe at a time; the
            // PipeMethodCalls package tags each call with an id and lets several calls be
            // outstanding at once.
            await oneCall_.WaitAsync(ct);
            try
            {
                log_("Calling " + message.Method);
                await PipeMessage.Write(pipe_, serializer_, message, ct);
                var reply = await PipeMessage.Read(pipe_, serializer_, ct) ?? throw new IOException("The server closed the pipe.");
                if (reply.Error != null)
                {
                    // A failed remote call surfaces here as InvalidOperationException carrying
                    // only the server's message, while the package throws its
                    // PipeInvokeFailedException.
                    throw new InvalidOperationException(reply.Error);
                }

                return resultType == null ? null : serializer_.Deserialize(reply.Result, resultType);
            }
            finally
            {
                oneCall_.Release();
            }
        }
    }
}
