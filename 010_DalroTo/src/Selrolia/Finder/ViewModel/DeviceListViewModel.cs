using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DalroTo.Selrolia.Finder.Command;
using DalroTo.Selrolia.Finder.Communicator;
using DalroTo.Selrolia.Finder.Extensions;
using DalroTo.Selrolia.Finder.Section;
using DalroTo.Selrolia.Finder.View;
using DalroTo.Selrolia.Finder.View.Commands;
using DalroTo.Selrolia.Finder.ViewModel.Interfaces;

namespace DalroTo.Selrolia.Finder.ViewModel
{
    /// <summary>
    /// Lists discovered hub devices and runs discover, apply and identify requests; only one
    /// request run is active at a time because each new run first cancels and awaits the previous
    /// one.
    /// </summary>
    public class DeviceListViewModel : ViewModelBase, IDeviceListViewModel
    {
        public ObservableCollection<IDeviceItemViewModel> DeviceItemViewModels { get; } =
            new ObservableCollection<IDeviceItemViewModel>();

        public DeviceListViewModel() : this(App.Container.Resolve<IDiscoveryViewModel>())
        {
        }

        public DeviceListViewModel(IDiscoveryViewModel discovery)
        {
            // Handlers are attached only on Add; removing or clearing items never detaches them,
            // so an item dropped by Clear still holds a reference to this view model.
            DeviceItemViewModels.CollectionChanged += (sender, args) =>
            {
                if (args.Action != NotifyCollectionChangedAction.Add) return;
                foreach (var item in args.NewItems.OfType<IDeviceItemViewModel>())
                {
                    item.IdentifyEvent += StartIdentifyAsync;
                    item.ApplyCfgEvent += StartApplyOneAsync;
                }
            };

            Discovery = discovery;
            DiscoverCmd = new RelayCommand(StartDiscoverAsync);
            ApplyAllCmd = new RelayCommand(StartApplyAllAsync);
            AbortAllCmd = new RelayCommand(async () => await CancelPreviousTasks());
            if (WpfExtensions.IsInDesignMode())
            {
                GenerateDesignData();
                return;
            }
            // Discovery starts as soon as the view model is built, so the list fills without user
            // action.
            StartDiscoverAsync();
        }

        private CancellationTokenSource CancellationTokenSource { get; set; }
        private Task Running { get; set; }

        public ICommand DiscoverCmd { get; }
        public ICommand ApplyAllCmd { get; }
        public ICommand AbortAllCmd { get; }

        public IDiscoveryViewModel Discovery { get; set; }

        private bool isWorking;

        public bool IsWorking
        {
            get => isWorking;
            private set
            {
                if (isWorking == value) return;
                isWorking = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsIdle));
            }
        }

        public bool IsIdle => !IsWorking;

        protected override void GenerateDesignDataIntern()
        {
            var item1 = App.Container.Resolve<IDeviceItemViewModel>(this);
            item1.IsReadOnly = true;
            item1.Hostname = "PrintHub01";
            item1.Address = "192.168.12.8";
            item1.Physical = "54-04-A6-C5-44-42";
            item1.Netmask = "255.255.255.0";
            item1.Gateway = "192.168.12.1";
            DeviceItemViewModels.Add(item1);

            var item2 = App.Container.Resolve<IDeviceItemViewModel>(this);
            item2.IsReadOnly = false;
            item2.Hostname = "PrintHub02";
            item2.Address = "192.168.100.176";
            item2.Physical = "FF-00-A6-C5-44-42";
            item2.Netmask = "255.255.255.0";
            item2.Gateway = "192.168.100.176";
            DeviceItemViewModels.Add(item2);
        }

        /// <summary>
        /// Cancels the current run and waits for it to finish, so a new run never overlaps the old
        /// one or shares its token source.
        /// </summary>
        private async Task CancelPreviousTasks()
        {
            if (CancellationTokenSource != null && !CancellationTokenSource.IsCancellationRequested)
                CancellationTokenSource?.Cancel();
            if (Running != null)
                await Running;
        }

        /// <summary>
        /// Reads replies after a configuration request; replies flagged as Server messages are
        /// skipped, and the loop only ends through cancellation.
        /// </summary>
        private async Task ReceiveResultAsync(ICommunicator communicator, CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                var rawBytes = await communicator.ReceiveAsync(ct);
                var data = rawBytes.ToArray();
                var message = CommandHelper.Parse(data);
                if (message == null) continue;
                if (((ComType)message.MsgTypeValue).HasFlag(ComType.Server)) continue;
                if (!data.Any()) continue;

                Console.WriteLine($"Received: {data.Count()} bytes.");
            }
        }

        private async Task ReceiveAsync(ICommunicator communicator, CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                var rawBytes = await communicator.ReceiveAsync(ct);
                var message = CommandHelper.Parse(rawBytes);

                if (message == null) continue;
                if (((ComType)message.MsgTypeValue).HasFlag(ComType.Server)) continue;

                // A reply is a comma or semicolon separated list: address, netmask, physical,
                // hostname, gateway, and an optional sixth field; fewer than five fields are
                // ignored.
                var parts = message.MsgText.ToUpper().Split(",;".ToCharArray());
                if (parts.Length < 5) continue;

                // The physical address is normalised so that "54:04:a6" and "54-04-A6" both become
                // "5404A6" and match the same existing item.
                parts[2] = parts[2].Replace(":", "");
                parts[2] = parts[2].Replace("-", "");
                parts[2] = parts[2].ToUpperInvariant();

                AddOrUpdateDeviceItem(parts);
            }
        }

        private void AddOrUpdateDeviceItem(IReadOnlyList<string> parts)
        {
            // SingleOrDefault throws if two items share a physical address; normalising before
            // insert keeps entries unique.
            var deviceItem = DeviceItemViewModels.SingleOrDefault(r => r.Physical == parts[2]);

            if (deviceItem == null)
            {
                deviceItem = App.Container.Resolve<IDeviceItemViewModel>(this);
                DeviceItemViewModels.Add(deviceItem);
            }

            deviceItem.Address = parts[0];
            deviceItem.Netmask = parts[1];
            deviceItem.Physical = parts[2];
            deviceItem.Hostname = parts[3];
            deviceItem.Gateway = parts[4];
            // A missing sixth field leaves IsReadOnly unchanged; a field that does not parse
            // counts as 0, which makes the item read-only, and only "1" makes it editable.
            if (parts.CountIsAtLeast(6))
            {
                var isReadOnly = parts[5].TryParseOrDefault((byte)0);
                deviceItem.IsReadOnly = isReadOnly != 1;
            }
        }

        /// <summary>
        /// Disposes the communicator when the request ends, fails or is cancelled; exceptions are
        /// written out rather than passed on, so one failing interface does not stop the others.
        /// </summary>
        private async Task InvokeRequestForCommunicatorOnSeparateThread(ICommunicator communicator,
            Func<ICommunicator, CancellationToken, Task> requestFunc)
        {
            using (communicator)
                try
                {
                    var ct = CancellationTokenSource.Token;
                    var requestTask = requestFunc.Invoke(communicator, ct);
                    await requestTask.RunWithCancellation(ct);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
        }

        /// <summary>
        /// Runs one request function on every communicator built for the multicast address, with
        /// IsWorking true for the duration.
        /// </summary>
        private async Task RequestTaskWrapper(Func<ICommunicator, CancellationToken, Task> requestFunc)
        {
            try
            {
                // Another run may have started while this one was waiting, so wait again until no
                // newer run has been stored.
                Task previous;
                do
                {
                    previous = Running;
                    await CancelPreviousTasks();
                } while (Running != previous);
                // A fresh token source per run is needed because a cancelled one cannot be reused.
                CancellationTokenSource = new CancellationTokenSource();
                using (new ToggleSection<DeviceListViewModel>(this, dlvm => dlvm.IsWorking = true,
                    dlvm => dlvm.IsWorking = false, true))
                {
                    var communicator = CommunicatorCreator.BuildCommunicators(MulticastAdrReq)
                        .Select(x => InvokeRequestForCommunicatorOnSeparateThread(x, requestFunc));
                    // Running is stored before awaiting so CancelPreviousTasks can wait for this
                    // run.
                    Running = Task.WhenAll(communicator);
                    await Running;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        private static readonly IPAddress MulticastAdrReq = IPAddress.Parse(Properties.Settings.Default.McAddress);

        private static CommandHelper CreateCommandHelperFromResult(IDeviceItemViewModel result)
        {
            return new CommandHelper(MsgType.ReqSetIp4, result.Physical?.ToString(CultureInfo.InvariantCulture) ?? string.Empty,
                result.Address?.ToString(CultureInfo.InvariantCulture) ?? string.Empty,
                result.Netmask?.ToString(CultureInfo.InvariantCulture) ?? string.Empty,
                result.Gateway?.ToString(CultureInfo.InvariantCulture) ?? string.Empty);
        }

        /// <summary>
        /// After all endpoints have been sent to, the run is cancelled after the discovery timeout
        /// in seconds, which ends the receive loops; an unparseable timeout falls back to 5
        /// seconds.
        /// </summary>
        private Task RequestPerEndpoint(ICommunicator communicator, CancellationToken ct, byte[] data,
            IEnumerable<IPEndPoint> endpoints)
        {
            return Task.Run(async () =>
            {
                await Task.WhenAll(endpoints.Select(e => communicator.RequestAsync(data, e, ct)))
                    .ContinueWith(t => CancellationTokenSource.CancelAfter(new TimeSpan(0, 0,
                        Discovery.Timeout.TryParseOrDefault(5))), ct);
            }, ct);
        }

        /// <summary>
        /// Always includes the multicast and broadcast endpoints; with a range enabled, every
        /// address between head and tail inclusive is added on the multicast request port.
        /// </summary>
        private List<IPEndPoint> CreateEndpoints()
        {
            var mcEndpoint = new IPEndPoint(MulticastAdrReq, Properties.Settings.Default.McReqPort);
            var bcEndpoint = new IPEndPoint(IPAddress.Broadcast, Properties.Settings.Default.BcReqPort);
            var endpoints = new List<IPEndPoint> { mcEndpoint, bcEndpoint };
            if (Discovery.UseRange)
                try
                {
                    var head = IPAddress.Parse(Discovery.RangeHead).GetQuantifiedNumber();
                    var tail = IPAddress.Parse(Discovery.RangeTail).GetQuantifiedNumber();

                    var start = Math.Min(head, tail);
                    var end = Math.Max(head, tail);
                    for (var i = start; i <= end; i++)
                        endpoints.Add(new IPEndPoint(IpAddressExtensions.FromQuantifiedNumber(i),
                            Properties.Settings.Default.McReqPort));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }

            return endpoints;
        }

        private async void StartApplyAllAsync()
        {
            // Items with validation errors are left out; the query runs lazily when each
            // communicator sends.
            var data = DeviceItemViewModels.Where(r => !r.HasErrors).Select(result =>
                CreateCommandHelperFromResult(result).GetBytes());

            async Task Request(ICommunicator communicator, CancellationToken ct)
            {
                var endpoints = CreateEndpoints();
                await Task.WhenAll(data.Select(d => RequestPerEndpoint(communicator, ct, d, endpoints)));
            }

            await RequestTaskWrapper(Request);
        }

        private async void StartApplyOneAsync(IDeviceItemViewModel device)
        {
            if (device == null || device.HasErrors) return;
            var data = CreateCommandHelperFromResult(device).GetBytes();
            async Task Request(ICommunicator communicator, CancellationToken ct)
            {
                var endpoints = CreateEndpoints();
                // The receive task is not awaited, so the request ends once sending completes; the
                // receive loop stops on cancellation.
                var receiveTask = ReceiveResultAsync(communicator, ct);
                var requestTask = RequestPerEndpoint(communicator, ct, data, endpoints);
                await Task.WhenAll(requestTask);
            }

            await RequestTaskWrapper(Request);
        }

        private async void StartDiscoverAsync()
        {
            // Without Clear, existing entries stay and are updated by physical address.
            if (Discovery.Clear)
                DeviceItemViewModels.Clear();

            var data = new CommandHelper(MsgType.ReqGetMac).GetBytes();
            async Task Request(ICommunicator communicator, CancellationToken ct)
            {
                // The receive loop starts before sending so that early replies are not missed.
                var recTask = ReceiveAsync(communicator, ct);
                var endpoints = CreateEndpoints();
                var reqTask = RequestPerEndpoint(communicator, ct, data, endpoints);
                await Task.WhenAll(recTask, reqTask);
            }

            await RequestTaskWrapper(Request);
        }

        private async void StartIdentifyAsync(string macAddress)
        {
            var data = new CommandHelper(MsgType.ReqIdent, macAddress.ToString(CultureInfo.InvariantCulture))
                .GetBytes();

            async Task Request(ICommunicator communicator, CancellationToken ct)
            {
                var endpoints = CreateEndpoints();
                var requestTask = RequestPerEndpoint(communicator, ct, data, endpoints);
                await Task.WhenAll(requestTask);
            }

            await RequestTaskWrapper(Request);
        }
    }
}
