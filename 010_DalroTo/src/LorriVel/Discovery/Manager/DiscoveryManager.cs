/*
 * Runs request rounds through communicators built from MulticastAdrReq and the given local
 * endpoints. Discovery sends a server-list request to every remote endpoint and turns replies into
 * ResultReceived events. Configure sends one set-parameter command per device, and identify sends
 * a single identify command. Every round goes through RequestTaskWrapper, which stops any earlier
 * round, makes a new cancellation source and awaits one task per communicator. The shared Cts and
 * Running fields link the rounds. When all sends finish, Cts is set to cancel after Timeout
 * seconds, which ends the round. Failures are raised through ErrorOccured rather than thrown to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using DalroTo.LorriVel.Discovery.Backend;
using DalroTo.LorriVel.Discovery.Backend.Command;
using DalroTo.LorriVel.Discovery.Extensions;
using System.Runtime.CompilerServices;
using DalroTo.LorriVel.Discovery.Section;

namespace DalroTo.LorriVel.Discovery.Manager
{
    public class DiscoveryManager : IDiscoveryManager
    {
        /// <summary>
        /// Seconds to keep a round alive after its last requests finish. CancelAfterTimeout reads
        /// it when the sends complete, not when the round starts.
        /// </summary>
        public int Timeout { get; set; }
        public IPAddress MulticastAdrReq { get; set; }
        /// <summary>
        /// Replaced at the start of every round. Each communicator reads Cts.Token when it starts,
        /// so CancelAsync and the timeout act on the current round only.
        /// </summary>
        private CancellationTokenSource Cts = new CancellationTokenSource();
        /// <summary>
        /// Holds the WhenAll task of the current round, so CancelAsync can wait for it to finish.
        /// </summary>
        private Task Running;

        public event EventHandler<DiscoveryManagerStatus> StatusChanged;
        private void OnStatusChanged(DiscoveryManagerStatus status) => StatusChanged?.Invoke(this, status);

        public event EventHandler<DiscoveryManagerResult> ResultReceived;
        private void OnResultReceived(DiscoveryManagerResult result) => ResultReceived?.Invoke(this, result);

        public event EventHandler<Exception> ErrorOccured;
        private void OnErrorOccured(Exception exception) => ErrorOccured?.Invoke(this, exception);

        public async Task DiscoverAsync(IEnumerable<IPEndPoint> remoteEndPoints, IEnumerable<IPEndPoint> localEndPoints)
        {
            var data = new CommandHelper(MsgType.GetServerList).GetBytes();
            // Receiving and sending start together, so replies that arrive while requests are
            // still going out are not missed. The pair completes only when the token ends the
            // receive loop.
            Func<ICommunicator, CancellationToken, Task> requestFunc = (communicator, ct) =>
            {
                var receiving = ReceiveAsync(communicator, ct);
                var requesting = RequestPerEndpoint(communicator, ct, data, remoteEndPoints);
                return Task.WhenAll(receiving, requesting);
            };
            await RequestTaskWrapper(requestFunc, localEndPoints);
        }
        public async Task ConfigureAsync(IEnumerable<IPEndPoint> remoteEndPoints, IEnumerable<IPEndPoint> localEndPoints, IEnumerable<IDeviceItemModel> devices)
        {
            var data = devices.Select(d => CreateCommandHelperFromResult(d).GetBytes());
            // No receive loop runs here, so replies are ignored. The Select is lazy, so each
            // communicator enumerates it again and builds fresh bytes for every device.
            Func<ICommunicator, CancellationToken, Task> requestFunc = (communicator, ct) => Task.WhenAll(data.Select(d =>  RequestPerEndpoint(communicator, ct, d, remoteEndPoints)));
            await RequestTaskWrapper(requestFunc, localEndPoints);
        }

        public async Task IdentifyAsync(IEnumerable<IPEndPoint> remoteEndPoints, IEnumerable<IPEndPoint> localEndPoints, string physical)
        {
            var data = new CommandHelper(MsgType.IdentifyDevice, physical.ToString(CultureInfo.InvariantCulture)).GetBytes();
            Func<ICommunicator, CancellationToken, Task> requestFunc = (communicator, ct) =>
            {
                var requesting = RequestPerEndpoint(communicator, ct, data, remoteEndPoints);
                return Task.WhenAll(requesting);
            };
            await RequestTaskWrapper(requestFunc, localEndPoints);
        }

        public async Task CancelAsync()
        {
            // Only requests cancellation if it hasn't been requested yet. Awaiting Running
            // afterwards means the caller resumes only after the old round has disposed its
            // communicators.
            if (Cts != null && !Cts.IsCancellationRequested)
                Cts?.Cancel();

            if (Running != null)
                await Running;
        }

        private Task RequestPerEndpoint(ICommunicator communicator, CancellationToken ct, IEnumerable<byte> data, IEnumerable<IPEndPoint> endpoints)
        {
            Func<IPEndPoint, Task> func = e =>
            {
                return communicator.RequestAsync(data, e, ct);
            };
            return Task.Run(async () =>
            {
                // The continuation runs whether the sends succeed or fail, and it arms the
                // timeout. Each communicator calls CancelAfter on the same source, which resets
                // the timer. With Timeout 3 and sends finishing at 1 s and 2 s, cancellation comes
                // at 5 s. If ct is already cancelled, the continuation is cancelled too, and
                // awaiting it throws.
                await Task.WhenAll(endpoints.Select(func)).ContinueWith(OnRequestsCompleted, ct).ConfigureAwait(false);
            }, ct);
        }

        private void OnRequestsCompleted(Task task)
        {
            CancelAfterTimeout(Timeout);
        }

        private void CancelAfterTimeout(int seconds)
        {
            // A Timeout of 0 cancels at once. A negative value makes CancelAfter throw.
            var span = TimeSpan.FromSeconds(seconds);
            Cts.CancelAfter(span);
        }

        private async Task RequestTaskWrapper(Func<ICommunicator, CancellationToken, Task> requestFunc, IEnumerable<IPEndPoint> localEndPoints)
        {
            try
            {
                //Stop an already running task; wait again if another run started meanwhile
                Task previous;
                // Another call can replace Running while this one waits in CancelAsync. The loop
                // repeats until no new round has appeared, so overlapping calls don't leave two
                // rounds running.
                do
                {
                    previous = Running;
                    await CancelAsync();
                } while (Running != previous);
                //Create a new cancellation source
                Cts = new CancellationTokenSource();
                // The two callbacks raise a status of true and a status of false around the round.
                using (var toggler = new ToggleSection<bool>(false, b => OnStatusChanged(new DiscoveryManagerStatus(true)), b => OnStatusChanged(new DiscoveryManagerStatus(false)), true))
                {
                    // The Select is lazy, so each communicator task starts only when Task.WhenAll
                    // enumerates it.
                    var communicators = CommunicatorCreator
                        .BuildCommunicators(MulticastAdrReq, localEndPoints)
                        .Select(c => InvokeRequestForCommunicatorOnSeparateThread(c, requestFunc));

                    Running = Task.WhenAll(communicators);
                    await Running;
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
            }
        }

        private async Task InvokeRequestForCommunicatorOnSeparateThread(ICommunicator communicator, Func<ICommunicator, CancellationToken, Task> requestFunc)
        {
            // Each communicator is disposed when its request ends. Its errors are reported here,
            // so one failing communicator doesn't fault the others or Running.
            using (communicator)
            {
                try
                {
                    var ct = Cts.Token;
                    await requestFunc(communicator, ct).RunWithCancellation(ct);
                }
                catch (Exception ex)
                {
                    OnErrorOccured(ex);
                }
            }
        }

        private async Task ReceiveAsync(ICommunicator communicator, CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                var raw = await communicator.ReceiveAsync(ct);

                var result = CommandHelper.Parse(raw);
                // Skips unparsable data and any message whose type carries the Server flag. Only
                // other messages are read as device replies.
                if (result == null || ((ComType)result.MsgTypeValue).HasFlag(ComType.Server))
                    continue;
                
                // Splits on both commas and semicolons, so "a,b;c" gives three sections.
                var sections = result.MsgText.ToUpper().Split(",;".ToCharArray());
                //the first 5 strings are mandatory
                if (sections.Length < 5)
                {
                    continue;
                }
                //section[2] is phyical
                //[3], [4] SMNP
                //[5] = enabled flag
                //[6] = GDI-Mode
                sections[2] = sections[2].Replace(":", "")
                    .Replace("-", "")
                    .ToUpperInvariant();

                var snmpEnabled = false;
                if (sections.CountIsAtLeast(6))
                {
                    // Any value other than 1, including an unparsable one, which falls back to 0,
                    // counts as enabled. So "0" gives true and "1" gives false.
                    snmpEnabled = sections[5].TryParseOrDefault((byte)0) != 1;
                }

                var gdiMode = "unknown";
                // At least seven sections are needed to read index 6. Otherwise the mode stays
                // "unknown".
                if (sections.CountIsAtLeast(7))
                {
                    gdiMode = sections[6];
                }

                var resultEvent = new DiscoveryManagerResult(sections[0], sections[1], sections[2], sections[3], sections[4], snmpEnabled, gdiMode);
                OnResultReceived(resultEvent);
            }
        }

        private static CommandHelper CreateCommandHelperFromResult(IDeviceItemModel result)
        {
            // Null fields become empty strings, so the command always carries four parameters
            // after the message type.
            return new CommandHelper(
                    MsgType.SetParameter,
                    result.Physical?.ToString(CultureInfo.InvariantCulture) ?? string.Empty,
                    result.Address?.ToString(CultureInfo.InvariantCulture) ?? string.Empty,
                    result.Netmask?.ToString(CultureInfo.InvariantCulture) ?? string.Empty,
                    result.Gateway?.ToString(CultureInfo.InvariantCulture) ?? string.Empty
                );
        }
    }
}
