// Stand-in for the PipeMethodCalls package (not served): serves the calls of one client on a named
// pipe with a handler of type T.
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PipeMethodCalls
{
    public class PipeServer<T> where T : class
    {
        private readonly IPipeSerializer serializer_;
        private readonly Func<T> handlerFactory_;
        private readonly NamedPipeServerStream pipe_;
        private Action<string> log_ = _ => { };
        private Task served_;

        public PipeServer(IPipeSerializer serializer, string pipeName, Func<T> handlerFactory)
        {
            serializer_ = serializer;
            handlerFactory_ = handlerFactory;
            pipe_ = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        }

        public void SetLogger(Action<string> log) => log_ = log;

        public async Task WaitForConnectionAsync(CancellationToken ct)
        {
            await PipeMessage.Cancelable(pipe_.WaitForConnectionAsync(ct), ct);
            log_("Client connected.");
            served_ = Serve(handlerFactory_());
        }

        public Task WaitForRemotePipeCloseAsync(CancellationToken ct) => PipeMessage.Cancelable(served_, ct);

        private async Task Serve(T handler)
        {
            try
            {
                PipeMessage call;
                while ((call = await PipeMessage.Read(pipe_, serializer_, CancellationToken.None)) != null)
                {
                    var reply = new PipeMessage();
                    try
                    {
                        var method = typeof(T).GetMethod(call.Method);
                        var arguments = method.GetParameters().Select((p, i) => serializer_.Deserialize(call.Arguments[i], p.ParameterType)).ToArray();
                        reply.Result = serializer_.Serialize(method.Invoke(handler, arguments));
                    }
                    catch (Exception e)
                    {
                        reply.Error = (e.InnerException ?? e).Message;
                    }

                    log_("Served " + call.Method + (reply.Error == null ? "" : ": " + reply.Error));
                    await PipeMessage.Write(pipe_, serializer_, reply, CancellationToken.None);
                }
            }
            catch (IOException e)
            {
                log_("Pipe broken: " + e.Message);
            }

            log_("Client closed the pipe.");
        }
    }
}
