/*
 * Presents one found device to the view. Its address, netmask, gateway, physical, hostname and
 * read-only values are read from and written through a DeviceItemModel. Three commands identify
 * the device, apply its settings, or open its address in a browser. Identify and apply only hand
 * Physical, or this view model, to the subscribers of IdentifyEvent or ApplyCfgEvent. AdminUri and
 * IsApplyEnabled have no setters, so HookupEvents raises their change notices when the values they
 * depend on change.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using DalroTo.Selrolia.Finder.Model;
using DalroTo.Selrolia.Finder.View.Commands;
using DalroTo.Selrolia.Finder.ViewModel.Interfaces;

namespace DalroTo.Selrolia.Finder.ViewModel
{
	public class DeviceItemViewModel : ViewModelBase, IDeviceItemViewModel
	{
		Identify onIdentify;
		ApplyCfg onApplyCfg;
		readonly DeviceItemModel model;

		public DeviceItemViewModel()
		{
			HookupEvents();

			IdentifyCmd = new RelayCommand(OnIdentify);
			ApplyOneCmd = new RelayCommand(OnApplyCfg);
			BrowseToCmd = new RelayCommand(OnBrowseTo);

			model = new DeviceItemModel();
		}

		public ICommand IdentifyCmd { get; set; }
		public ICommand ApplyOneCmd { get; set; }
		public ICommand BrowseToCmd { get; set; }

		public bool IsApplyEnabled => HasNoErrors && !IsReadOnly;

		public string Address
		{
			get { return model.Address; }
			set { this.SetValueOnModel(model, m => m.Address = value); }
		}

		public Uri AdminUri
		{
			get
			{
				Uri uri;
				// Builds an https URI from Address on every read. An address that does not form a
				// valid absolute URI gives null instead of throwing.
				return !Uri.TryCreate($"https://{Address}", UriKind.Absolute, out uri) ? null : uri;
			}
		}

		public string Netmask
		{
			get { return model.Netmask; }
			set { this.SetValueOnModel(model, m => m.Netmask = value); }
		}

		public string Gateway
		{
			get { return model.Gateway; }
			set { this.SetValueOnModel(model, m => m.Gateway = value); }
		}

		public string Physical
		{
			get { return model.Physical; }
			set { this.SetValueOnModel(model, m => m.Physical = value); }
		}

		public string Hostname
		{
			get { return model.Hostname; }
			set { this.SetValueOnModel(model, m => m.Hostname = value); }
		}

		public bool IsReadOnly
		{
			get { return model.IsReadOnly; }
			set { this.SetValueOnModel(model, m => m.IsReadOnly = value); }
		}

		void HookupEvents()
		{
			ErrorsChanged += (sender, args) => OnPropertyChanged(nameof(IsApplyEnabled));
			PropertyChanged += (sender, args) =>
				{
					if (args.PropertyName == nameof(Address)) OnPropertyChanged(nameof(AdminUri));
					if (args.PropertyName == nameof(IsReadOnly)) OnPropertyChanged(nameof(IsApplyEnabled));
				};
		}

		void OnIdentify()
		{
			onIdentify?.Invoke(Physical);
		}

		void OnBrowseTo()
		{
			if (AdminUri == null) return;
			try
			{
				// Passes the URI string to the shell to open. Any failure is shown only as a
				// message box.
				Process.Start(AdminUri.AbsoluteUri);
			}
			catch
			{
				MessageBox.Show("Web browser would not start.");
			}
		}

		void OnApplyCfg()
		{
			// Does nothing when there are no subscribers.
			onApplyCfg?.Invoke(this);
		}

		public event Identify IdentifyEvent
		{
			add { onIdentify += value; }
			remove { onIdentify -= value; }
		}

		public event ApplyCfg ApplyCfgEvent
		{
			add { onApplyCfg += value; }
			remove { onApplyCfg -= value; }
		}
	}
}
