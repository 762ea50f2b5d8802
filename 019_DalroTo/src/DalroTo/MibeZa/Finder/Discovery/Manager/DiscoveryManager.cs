/*
 * Sends command messages from local endpoints to a set of remote endpoints and reports outcomes
 * through events rather than return values or thrown exceptions. Each public operation builds a
 * command payload and a per-communicator function, then hands both to a shared wrapper. The
 * wrapper cancels any earlier run, creates a fresh token source and runs the function on each
 * communicator built from the multicast address and local endpoints. Discovery also runs a receive
 * loop that turns replies into results. Once a communicator's sends finish, the shared source is
 * set to cancel after Timeout seconds, which ends that loop.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using DalroTo.MibeZa.Finder.Discovery.Backend;
using DalroTo.MibeZa.Finder.Discovery.Backend.Command;
using DalroTo.MibeZa.Finder.Discovery.Extensions;
using DalroTo.MibeZa.Finder.Discovery.Section;

namespace DalroTo.MibeZa.Finder.Discovery.Manager
{
    public class DiscoveryManager : IDiscoveryManager
    {
        public event EventHandler<DiscoveryManagerStatus> StatusChanged;

        private void OnStatusChanged(DiscoveryManagerStatus status)
        {
            StatusChanged?.Invoke(this, status);
        }

        public event EventHandler<DiscoveryManagerResult> ResultReceived;

        private void OnResultReceived(DiscoveryManagerResult result)
        {
            ResultReceived?.Invoke(this, result);
        }

        public event EventHandler<Exception> ErrorOccured;

        private void OnErrorOccured(Exception exception)
        {
            ErrorOccured?.Invoke(this, exception);
        }

        public async Task DiscoverAsync(IEnumerable<IPEndPoint> remoteEndPoints, IEnumerable<IPEndPoint> localEndPoints)
        {
            var data = (new CommandHelper(MsgType.ReqGetMac)).GetBytes();
            async Task Func(ICommunicator communicator, CancellationToken ct)
            {
                // ReceiveAsync runs up to its first receive call before the requests are queued on
                // the thread pool, and it only stops when the token is cancelled.
                var receive = ReceiveAsync(communicator, ct);
                var request = RequestPerEndpoint(communicator, ct, data, remoteEndPoints);

                await Task.WhenAll(receive, request);
            }
            await RequestTaskWrapper(Func, localEndPoints);
        }

        public async Task ConfigureAsync(IEnumerable<IPEndPoint> remoteEndPoints, IEnumerable<IPEndPoint> localEndPoints, IEnumerable<IDeviceItemModel> devices)
        {
            // The Select is deferred, so each communicator rebuilds one command per device, and
            // each command goes to every remote endpoint; an empty device list sends nothing.
            var data = devices.Select(d => CreateCommandHelperFromResult(d).GetBytes());
            async Task Func(ICommunicator communicator, CancellationToken ct)
            {                
                await Task.WhenAll(data.Select(d => RequestPerEndpoint(communicator, ct, d, remoteEndPoints)));
            }
            await RequestTaskWrapper(Func, localEndPoints);
        }

        public async Task IdentifyAsync(IEnumerable<IPEndPoint> remoteEndPoints, IEnumerable<IPEndPoint> localEndPoints, string physical)
        {
            var data = new CommandHelper(MsgType.ReqIdent, physical.ToString(CultureInfo.InvariantCulture)).GetBytes();
            async Task Func(ICommunicator communicator, CancellationToken ct)
            {
                await Task.WhenAll(RequestPerEndpoint(communicator, ct, data, remoteEndPoints));
            }
            await RequestTaskWrapper(Func, localEndPoints);
        }

        public async Task CancelAsync()
        {
            // Only a source not already cancelled is cancelled. Running is null until the first
            // run starts, so a call before then returns at once.
            if (this.Cts != null && !this.Cts.IsCancellationRequested)
            {
                Cts?.Cancel();
            }

            if (this.Running != null)
            {
                await this.Running;
            }
        }

        /// <summary>
        /// Starts as a fresh source so CancelAsync works before any run; each run replaces it, and
        /// the timeout and every receive loop act on the current one.
        /// </summary>
        private CancellationTokenSource Cts = new CancellationTokenSource();

        private Task Running;

        /// <summary>
        /// Seconds to wait after a communicator's sends complete before the whole run is cancelled;
        /// 0 cancels at once.
        /// </summary>
        public int Timeout { set; get; }

        public IPAddress MulticastAdrReq { set; get; }

        private Task RequestPerEndpoint(ICommunicator communicator, CancellationToken ct, IEnumerable<byte> data, IEnumerable<IPEndPoint> endpoints)
        {
            // The continuation cancels the shared source, not just this communicator: with Timeout
            // 3, every receive loop stops about 3 seconds after the sends finish. If ct is already
            // cancelled, the continuation is skipped and this task ends cancelled.
            async Task Request()
            {
                await Task.WhenAll(endpoints.Select(e => communicator.RequestAsync(data, e, ct)))
                    .ContinueWith(task => CancelAfterTimeout(this.Timeout), ct).ConfigureAwait(false);
            }

            return Task.Run(Request, ct);
        }

        private void CancelAfterTimeout(int seconds)
        {
            var tout = TimeSpan.FromSeconds(seconds);
            // Each call replaces any earlier scheduled cancellation, so with several communicators
            // the last one to finish its sends sets the deadline.
            Cts.CancelAfter(tout);
        }

        private async Task RequestTaskWrapper(Func<ICommunicator, CancellationToken, Task> requestFunc, IEnumerable<IPEndPoint> localEndPoints)
        {
            try
            {
                // Cancels and awaits any earlier run before a new token source replaces the old
                // one, so at most one run uses this manager at a time; it waits again if another
                // run started meanwhile.
                Task previous;
                do
                {
                    previous = this.Running;
                    await this.CancelAsync();
                } while (this.Running != previous);

                this.Cts = new CancellationTokenSource();

                // Both callbacks raise StatusChanged with the value ToggleSection passes them; the
                // second runs when the section is disposed after the run.
                using (var section = new ToggleSection<bool>(false, status => OnStatusChanged(new DiscoveryManagerStatus(status)), status => OnStatusChanged(new DiscoveryManagerStatus(status)), true))
                {
                    // The sequence is lazy; Task.WhenAll enumerates it, which builds each
                    // communicator and starts its task.
                    var tasks = CommunicatorCreator
                        .BuildCommunicators(this.MulticastAdrReq, localEndPoints)
                        .Select(ϕ => InvokeRequestForCommunicatorOnSeparateThread(ϕ, requestFunc));

                    Running = Task.WhenAll(tasks);
                    await Running;
                }
            }
            catch (Exception ex)
            {
                // Failures are reported through ErrorOccured instead of being thrown, so awaiting
                // a public operation does not surface them.
                OnErrorOccured(ex);
            }
        }

        private async Task InvokeRequestForCommunicatorOnSeparateThread(ICommunicator communicator, Func<ICommunicator, CancellationToken, Task> requestFunc)
        {
            using (communicator)
            {
                try
                {
                    // This reads the source that RequestTaskWrapper installed before starting this
                    // task.
                    var ct = this.Cts.Token;
                    await requestFunc(communicator, ct).RunWithCancellation(ct);
                }
                catch (Exception ex)
                {
                    // A failing communicator is reported while the others go on; the using block
                    // disposes it either way.
                    OnErrorOccured(ex);
                }
            }
        }

        /// <summary>
        /// Infinite loop to process UDP receive events.
        /// </summary>
        private async Task ReceiveAsync(ICommunicator communicator, CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                var receiveCommand = CommandHelper.Parse(await communicator.ReceiveAsync(ct));

                // Messages that fail to parse, or whose type carries the Server flag, are ignored.
                if (receiveCommand != null && !((ComType)receiveCommand.MsgTypeValue).HasFlag(ComType.Server))
                {
                    // The text is upper-cased before the split. A reply "a,b;c,d,e" yields five
                    // fields; an empty text yields one field and is dropped.
                    var command = receiveCommand.MsgText.ToUpper().Split(",;".ToCharArray());

                    if (command.CountIsAtLeast(5))
                    {
                        // For example, "ab:cd-ef" is already "AB:CD-EF" after ToUpper and becomes
                        // "ABCDEF" here.
                        command[2] = command[2].Replace(":", "");
                        command[2] = command[2].Replace("-", "");
                        command[2] = command[2].ToUpperInvariant();

                        bool isRunning = false;
                        if (command.CountIsAtLeast(6))
                        {
                            // A sixth field of 1 gives false, and any other parsed value gives
                            // true. If that field is absent, isRunning stays false.
                            isRunning = command[5].TryParseOrDefault((byte)0) != 1;
                        }

                        var osType = "unknown";
                        if (command.CountIsAtLeast(7))
                        {
                            osType = command[6];
                        }

                        // Raise Event
                        var result = new DiscoveryManagerResult(command[0], command[1], command[2], command[3], command[4], isRunning, osType);
                        OnResultReceived(result);
                    }
                }
            }
        }

        private static CommandHelper CreateCommandHelperFromResult(IDeviceItemModel result)
        {
            // Null fields become empty strings, so the command always carries four values in the
            // order physical, address, netmask, gateway.
            var physical = result.Physical?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
            var address = result.Address?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;

            var netmask = result.Netmask?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
            var gateway = result.Gateway?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;

            return new CommandHelper(
                MsgType.ReqSetIp4,
                physical,    // original req (to identify the printer for apply mass configuration)
                address,
                netmask,
                gateway
            );
        }      
    }
}
