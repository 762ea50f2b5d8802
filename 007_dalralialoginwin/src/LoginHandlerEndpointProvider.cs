/*
 * Hosts a named-pipe server that offers ILoginHandler to the integrated browser UI process.
 * CreateEndpoint names the pipe with a random GUID and exposes it as Handle so the parent can pass
 * it on the child's command line. Each connection gets a LoginHandlerImpl built with the runtime
 * directory, the URL and a callback that cancels _clientFinishedTokenSource. The caller then
 * awaits WaitForClientFinished, whose result depends only on whether that callback fired.
 */
using dalralia.login.common;
using PipeMethodCalls;
using PipeMethodCalls.NetJson;
using Serilog;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace dalralia.login.win
{
    internal class LoginHandlerEndpointProvider
    {
        public string Handle { get; }

        private static ILogger Log => global::Serilog.Log.ForContext<LoginHandlerEndpointProvider>();

        private readonly PipeServer<ILoginHandler> _server;
        private readonly CancellationTokenSource _clientFinishedTokenSource;

        private LoginHandlerEndpointProvider(string serverName, string runtimeLocation, string url)
        {
            _clientFinishedTokenSource = new CancellationTokenSource();
            // The pipe name is also stored in Handle through the assignment inside the argument
            // list.
            _server = new PipeServer<ILoginHandler>(new NetJsonPipeSerializer(), Handle = serverName, () =>
            {
                return new Ipc.LoginHandlerImpl(runtimeLocation, url, _clientFinishedTokenSource.Cancel);
            });

            _server.SetLogger(m => Log.Verbose("PipeServer: " + m));
        }

        public static LoginHandlerEndpointProvider CreateEndpoint(string runtimeLocation, string url)
        {
            // The "D" format gives a hyphenated GUID, so every endpoint has a new pipe name.
            var instance = new LoginHandlerEndpointProvider(System.Guid.NewGuid().ToString("D"), runtimeLocation, url);
            Log.Information("Created LoginHandler endpoint: {Handle}, with parameters: '{RuntimeLocation}', '{URL}'", instance.Handle, runtimeLocation, url);

            return instance;
        }

        /// <summary>
        /// Phase one: if no client connects within clientConnectTimeout, it returns false at once.
        /// Phase two ends when the finalize timeout passes, the client-finished callback fires or
        /// the remote end closes the pipe. It returns true only if the callback fired, so a pipe
        /// closed without it gives false.
        /// </summary>
        public async Task<bool> WaitForClientFinished(System.TimeSpan clientConnectTimeout, System.TimeSpan clientFinalizeTimeout)
        {
            var cancelCloneSource = new CancellationTokenSource(clientConnectTimeout);

            try
            {
                Log.Verbose("Awaiting client connect...");
                await _server.WaitForConnectionAsync(cancelCloneSource.Token);
            }
            catch (System.OperationCanceledException e)
            {
                Log.Warning(e, "Waiting for client connect has been canceled");
                return false;
            }

            try
            {
                Log.Verbose("Awaiting client to retrieve all data...");
                cancelCloneSource = CancellationTokenSource.CreateLinkedTokenSource(
                    new CancellationTokenSource(clientFinalizeTimeout).Token,
                    _clientFinishedTokenSource.Token);

                await _server.WaitForRemotePipeCloseAsync(cancelCloneSource.Token);
            }
            catch (System.OperationCanceledException e)
            {
                Log.Information("Waiting for client to finish has been completed ({TaskState}): {Message}",
                    _clientFinishedTokenSource.IsCancellationRequested ? "finished" : "canceled (timeout)",
                    e.Message);
            }

            if (_clientFinishedTokenSource.IsCancellationRequested)
            {
                Log.Information("Connected client retrieved all data and disconnected");
            }

            return _clientFinishedTokenSource.IsCancellationRequested;
        }
    }
}
