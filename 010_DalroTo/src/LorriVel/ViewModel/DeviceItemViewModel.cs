/*
 * Presents one discovered device for binding: its string and flag properties read from and write
 * through a private DeviceItemModel, and three parameterless commands identify the device, apply
 * its configuration, or open its admin page in a browser. Identify and apply do no work here; they
 * raise IdentifyEvent with the Physical value and ApplyCfgEvent with this instance, so a
 * subscriber does the work. Change notifications for the derived AdminUri and IsApplyEnabled come
 * from handlers wired in the constructor.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using DalroTo.LorriVel.Discovery.Manager;
using DalroTo.LorriVel.Model;
using DalroTo.LorriVel.View.Commands;
using DalroTo.LorriVel.ViewModel.Interfaces;

namespace DalroTo.LorriVel.ViewModel
{
    public class DeviceItemViewModel : ViewModelBase, IDeviceItemViewModel, IViewModelBase, IDeviceItemModel
    {
        private Identify onIdentify;
        private ApplyCfg onApplyCfg;
        private readonly DeviceItemModel model;

        public DeviceItemViewModel()
        {
            // Wiring runs before the model is assigned; the handlers only fire on later change or
            // error events, by which time the model exists.
            HookupEvents();
            IdentifyCmd = new RelayCommand(OnIdentify);
            ApplyOneCmd = new RelayCommand(OnApplyCfg);
            BrowseToCmd = new RelayCommand(OnBrowseTo);
            model = new DeviceItemModel();
        }

        public ICommand IdentifyCmd { get; set; }

        public ICommand ApplyOneCmd { get; set; }

        public ICommand BrowseToCmd { get; set; }

        public bool IsApplyEnabled
        {
            // Apply is offered only when validation reports no errors and the device is writable;
            // HookupEvents re-announces this when errors or IsReadOnly change.
            get { return HasNoErrors && !IsReadOnly; }
        }

        public string Address
        {
            get { return model.Address; }
            set { SetValueOnModel(model, m => m.Address = value, "Address"); }
        }

        public Uri AdminUri
        {
            get
            {
                return Uri.TryCreate(string.Format("https://{0}", Address), UriKind.Absolute, out var result)
                    ? result
                    : null;
            }
        }

        public string Netmask
        {
            get { return model.Netmask; }
            set { SetValueOnModel(model, m => m.Netmask = value, "Netmask"); }
        }

        public string Gateway
        {
            get { return model.Gateway; }
            set { SetValueOnModel(model, m => m.Gateway = value, "Gateway"); }
        }

        public string Physical
        {
            get { return model.Physical; }
            set { SetValueOnModel(model, m => m.Physical = value, "Physical"); }
        }

        public string Version
        {
            get { return model.Version; }
            set { SetValueOnModel(model, m => m.Version = value, "Version"); }
        }

        public string Hostname
        {
            get { return model.Hostname; }
            set { SetValueOnModel(model, m => m.Hostname = value, "Hostname"); }
        }

        public bool IsReadOnly
        {
            get { return model.IsReadOnly; }
            set { SetValueOnModel(model, m => m.IsReadOnly = value, "IsReadOnly"); }
        }

        private void HookupEvents()
        {
            ErrorsChanged += (sender, args) => OnPropertyChanged("IsApplyEnabled");
            PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "Address")
                {
                    OnPropertyChanged("AdminUri");
                }
                if (args.PropertyName == "IsReadOnly")
                {
                    OnPropertyChanged("IsApplyEnabled");
                }
            };
        }

        public event Identify IdentifyEvent
        {
            add { onIdentify += value; }
            remove { onIdentify -= value; }
        }

        private void OnIdentify()
        {
            // Subscribers receive the Physical value; with no subscribers nothing happens.
            onIdentify?.Invoke(Physical);
        }

        public event ApplyCfg ApplyCfgEvent
        {
            add { onApplyCfg += value; }
            remove { onApplyCfg -= value; }
        }

        private void OnBrowseTo()
        {
            if (AdminUri != null)
            {
                // Opens the URL through the system's default handler; any failure to start is
                // shown in a message box instead of being rethrown.
                try { Process.Start(AdminUri.AbsoluteUri); }
                catch { MessageBox.Show("Web browser would not start."); }
            }
        }

        private void OnApplyCfg()
        {
            onApplyCfg?.Invoke(this);
        }
    }
}
