using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Windows.Input;
using DalroTo.LorriVel.Discovery.Extensions;
using DalroTo.LorriVel.Discovery.Manager;
using DalroTo.LorriVel.Extensions;
using DalroTo.LorriVel.Properties;
using DalroTo.LorriVel.View.Commands;
using DalroTo.LorriVel.ViewModel.Interfaces;

namespace DalroTo.LorriVel.ViewModel
{
	/// <summary>
	/// Holds the discovered devices and starts discover, identify and apply runs through the
	/// discovery manager. Items are matched by Physical.
	/// </summary>
	public class DeviceListViewModel : ViewModelBase, IDeviceListViewModel
	{
		#region Private Fields

		/// <summary>
		/// Multicast address to discover via
		/// </summary>
		private static readonly IPAddress MulticastAdrReq = IPAddress.Parse(Settings.Default.McAddress);

		/// <summary>
		/// True while the discovery manager is busy
		/// </summary>
		private bool isWorking;

		/// <summary>
		/// Interface to configuration related logic
		/// </summary>
		private readonly IRemoteEndPointCollectionCreator remoteEndPointCollectionCreator;

		/// <summary>
		/// Interface to configuration related logic
		/// </summary>
		private readonly ILocalEndPointCollectionCreator localEndPointCollectionCreator;

		/// <summary>
		/// Interface to discoveryManager related logic
		/// </summary>
		private readonly IDiscoveryManager discoveryManager;

		#endregion Private Fields
		/// <summary>
		/// Default Constructor
		/// </summary>
		public DeviceListViewModel() :this(
            App.Container.Resolve<IDiscoveryViewModel>(),
            App.Container.Resolve<IRemoteEndPointCollectionCreator>(),
            App.Container.Resolve<ILocalEndPointCollectionCreator>(),
            App.Container.Resolve<IDiscoveryManager>())
        {
		}

		/// <summary>
		/// Current devices
		/// </summary>
		public ObservableCollection<IDeviceItemViewModel> DeviceItemViewModels { get; } =
			new ObservableCollection<IDeviceItemViewModel>();

		/// <summary>
		/// Constructor that assumes identify, discover and apply actions
		/// </summary>
		/// <param name="discovery">The view model holding the discovery settings</param>
		/// <param name="remoteEndPointCollectionCreator">Interface to creating the list of configurable devices</param>
		/// <param name="localEndPointCollectionCreator">Interface to creating the list of local end points</param>
		/// <param name="discoveryManager">Interface to discovering, identifying and configuring devices</param>
		public DeviceListViewModel(IDiscoveryViewModel discovery, IRemoteEndPointCollectionCreator remoteEndPointCollectionCreator, ILocalEndPointCollectionCreator localEndPointCollectionCreator, IDiscoveryManager discoveryManager)
		{
			Discovery = discovery;
			this.remoteEndPointCollectionCreator = remoteEndPointCollectionCreator;
			this.localEndPointCollectionCreator = localEndPointCollectionCreator;
			this.discoveryManager = discoveryManager;
			this.discoveryManager.Timeout = 5;
			this.discoveryManager.MulticastAdrReq = MulticastAdrReq;
			this.discoveryManager.ResultReceived += (sender, result) => { AddOrUpdateDeviceItem(result); };
			this.discoveryManager.ErrorOccured += (sender, exception) =>
			{
				System.Console.WriteLine(exception.Message);
			};
			this.discoveryManager.StatusChanged += (sender, status) => { IsWorking = status.IsWorking; };

			// Only Add is handled, so handlers are wired once per item. Clear raises Reset, which
			// leaves handlers on removed items in place. This handler must be attached before the
			// design data or the initial discovery adds items, or those items would never raise
			// identify or apply.
			DeviceItemViewModels.CollectionChanged += (sender, args) =>
			{
				if (args.Action != NotifyCollectionChangedAction.Add)
				{
					return;
				}
				foreach (var device in args.NewItems.OfType<IDeviceItemViewModel>())
				{
					device.IdentifyEvent += StartIdentifyAsync;
					device.ApplyCfgEvent += StartApplyOneAsync;
				}
			};

			// Initialize Commands
			DiscoverCmd = new RelayCommand(StartDiscoverAsync);
			ApplyAllCmd = new RelayCommand(StartApplyAllAsync);
			// Cancels whichever discover, identify or apply run the manager currently has going.
			AbortAllCmd = new RelayCommand(async () => { await discoveryManager.CancelAsync(); });

			// In the designer, sample items are shown and no network discovery is started.
			if (WpfExtensions.IsInDesignMode())
			{
				GenerateDesignData();
			}
            else
            {
                // Run initial discovery
                StartDiscoverAsync();
            }
		}

		/// <summary>
		/// Click: Discover again
		/// </summary>
		public ICommand DiscoverCmd { get; }

		/// <summary>
		/// Click: Apply config to all devices
		/// </summary>
		public ICommand ApplyAllCmd { get; }

		/// <summary>
		/// Click: Abort current discovery or apply action
		/// </summary>
		public ICommand AbortAllCmd { get; }

		/// <summary>
		/// Gets the listen interfaces currently in use
		/// </summary>
		public IDiscoveryViewModel Discovery { get; }

		/// <summary>
		/// Is true while the discovery manager is busy
		/// </summary>
		public bool IsWorking
		{
			get { return isWorking; }
			private set
			{
				if (isWorking == value)
				{
					return;
				}

				isWorking = value;
				// IsIdle is derived from IsWorking, so its change must be raised here too or
				// bindings to it go stale.
				OnPropertyChanged(nameof(IsWorking));
				OnPropertyChanged(nameof(IsIdle));
			}
		}

		/// <summary>
		/// Is true while the discovery manager is not busy
		/// </summary>
		public bool IsIdle => !IsWorking;

		#region ViewModelBase

		/// <summary>
		/// Inject some devices for easier design
		/// </summary>
		protected override void GenerateDesignDataIntern()
		{
			// ReSharper disable once StyleCop.SA1305
			var device1 = App.Container.Resolve<IDeviceItemViewModel>();
			device1.IsReadOnly = true;
			device1.Hostname = "Hub-Alpha";
			device1.Address = "192.168.12.8";
			device1.Physical = "54-04-A6-C5-44-42";
			device1.Netmask = "255.255.255.0";
			device1.Gateway = "192.168.12.1";
			DeviceItemViewModels.Add(device1);

			// ReSharper disable once StyleCop.SA1305
			var device2 = App.Container.Resolve<IDeviceItemViewModel>();
			device2.IsReadOnly = false;
			device2.Hostname = "Hub-Beta";
			device2.Address = "192.168.100.176";
			device2.Physical = "FF-00-A6-C5-44-42";
			device2.Netmask = "255.255.255.0";
			device2.Gateway = "192.168.100.176";
			DeviceItemViewModels.Add(device2);
		}

		#endregion ViewModelBase

		/// <summary>
		/// Set details of device in device list or add a new entry
		/// </summary>
		/// <param name="result">The result of the discoveryManager</param>
		private void AddOrUpdateDeviceItem(DiscoveryManagerResult result)
		{
			// The list holds at most one item per Physical value. SingleOrDefault throws if two
			// items ever share one, so new items are only created here, keyed on Physical.
			var deviceItem = DeviceItemViewModels.SingleOrDefault(r => r.Physical == result.Physical);
			if (deviceItem == null)
			{
				deviceItem = App.Container.Resolve<IDeviceItemViewModel>();
				DeviceItemViewModels.Add(deviceItem);
			}
			deviceItem.Physical = result.Physical;
			deviceItem.Address = result.Address;
			deviceItem.Gateway = result.Gateway;
			deviceItem.Hostname = result.Hostname;
			deviceItem.Netmask = result.Netmask;
			deviceItem.IsReadOnly = result.IsReadOnly;
			deviceItem.Version = result.Version;
		}


        private async void StartApplyAllAsync()
        {
            // Where is lazy, so HasErrors is checked when ConfigureAsync enumerates the sequence,
            // not here.
            var devicesToConfigure = DeviceItemViewModels.Where(d => !d.HasErrors);
            // The end point collections are rebuilt on every action, so changes to the Discovery
            // settings take effect on the next click without a restart.
            var localEndPoints = localEndPointCollectionCreator.Create();
            var remoteEndPoints = remoteEndPointCollectionCreator.Create(Discovery, MulticastAdrReq);

            await discoveryManager.ConfigureAsync(remoteEndPoints, localEndPoints, devicesToConfigure);
        }

        private async void StartApplyOneAsync(IDeviceItemViewModel device)
        {
            // Devices that fail validation are skipped without any message to the user.
            if (device == null || device.HasErrors)
            {
                return;
            }

            var localEndPoints = localEndPointCollectionCreator.Create();
            var remoteEndPoints = remoteEndPointCollectionCreator.Create(Discovery, MulticastAdrReq);
            // ConfigureAsync takes a sequence, so the single device is wrapped as a sequence of
            // one.
            await discoveryManager.ConfigureAsync(remoteEndPoints, localEndPoints, Enumerable.Repeat(device, 1));
        }

        private async void StartDiscoverAsync()
        {
            // With Clear off, older entries stay and are updated in place when the same Physical
            // is reported again. Devices that no longer answer stay listed.
            if (Discovery.Clear)
			{
				DeviceItemViewModels.Clear();
			}
            var localEndPoints = localEndPointCollectionCreator.Create();
            var remoteEndPoints = remoteEndPointCollectionCreator.Create(Discovery, MulticastAdrReq);
            discoveryManager.Timeout = Discovery.Timeout.TryParseOrDefault(5);
            await discoveryManager.DiscoverAsync(remoteEndPoints, localEndPoints);
        }

        private async void StartIdentifyAsync(string macAddress)
        {
            var localEndPoints = localEndPointCollectionCreator.Create();
            var remoteEndPoints = remoteEndPointCollectionCreator.Create(Discovery, MulticastAdrReq);
            // The device to identify is chosen by the MAC address string its item passes in.
            await discoveryManager.IdentifyAsync(remoteEndPoints, localEndPoints, macAddress);
        }
	}
}
