/*
 * Drives the main window. It holds the device list and network interface list view models,
 * switches between a device page and an options page, and exposes four commands for the window's
 * buttons. The Current page decides the captions and what Accept and Cancel do, so each change of
 * Current raises notifications for every caption. Pages are created on first use through Lazy
 * fields.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using DalroTo.LorriVel.Extensions;
using DalroTo.LorriVel.View.Commands;
using DalroTo.LorriVel.ViewModel.Interfaces;

namespace DalroTo.LorriVel.ViewModel
{
    public class MainViewModel : ViewModelBase, IMainViewModel
    {
        /// <summary>
        /// Used when the view creates the view model itself: both list view models are resolved
        /// from App.Container and passed to the other constructor.
        /// </summary>
        public MainViewModel()
            :
            this(
                App.Container.Resolve<Interfaces.IDeviceListViewModel>(),
                App.Container.Resolve<INetIfaceListViewModel>())
            {
            }

        /// <summary>
        /// Each page is built only the first time Current switches to it, and the same instance is
        /// reused after that.
        /// </summary>
        private readonly Lazy<View.Pages.DevicePage> DevicePageLazy = new Lazy<View.Pages.DevicePage>(() => new View.Pages.DevicePage());
        private readonly Lazy<View.Pages.OptionPage> OptionPageLazy = new Lazy<View.Pages.OptionPage>(() => new View.Pages.OptionPage());

        public MainViewModel(
            Interfaces.IDeviceListViewModel deviceList,
            INetIfaceListViewModel netIfaceList)
            {
            DeviceList = deviceList;
            NetIfaceList = netIfaceList;

            AcceptAllCmd = new RelayCommand(Accept);
            CancelAllCmd = new RelayCommand(Cancel);
            ToggleCmd = new RelayCommand(Toggle);
            HelpCmd = new RelayCommand(Help);
            }

        public Interfaces.IDeviceListViewModel DeviceList
            {
            get;
            }

        public INetIfaceListViewModel NetIfaceList
            {
            get;
            }

        public ICommand AcceptAllCmd
            {
            get;
            }

        public ICommand CancelAllCmd
            {
            get;
            }

        public ICommand ToggleCmd
            {
            get;
            }

        public ICommand HelpCmd
            {
            get;
            }

        /// <summary>
        /// Holds the default value of Page until the setter assigns one.
        /// </summary>
        private Page current;

        public Page Current
            {
            // The getter is private, so bindings can set the page while only this class reads it
            // for its captions and commands.
            private get
                {
                return current;
                }

            set
                {
                // Setting the same page again returns early, so Switch runs and notifications fire
                // only on a real change.
                if (current == value)
                    return;

                // Any value other than Page.Device switches to the options page.
                if (value == Page.Device)
                    DevicePageLazy.Value.Switch();
                else
                    OptionPageLazy.Value.Switch();

                // Stored after Switch, so the current page stays unchanged if Switch throws.
                // Stored before the notifications, so the captions read the new page.
                current = value;

                OnPropertyChanged(nameof(Current));
                OnPropertyChanged(nameof(TitleCaption));
                OnPropertyChanged(nameof(AcceptCaption));
                OnPropertyChanged(nameof(CancelCaption));
                }
            }

        public string TitleCaption
            {
            get
                {
                switch (Current)
                    {
                    case Page.Device:
                        return "Devices";
                    case Page.Option:
                        return "Settings";
                    default:
                        // TitleCaption throws for a page other than Device or Option, while the
                        // two button captions return placeholder text instead.
                        throw new ArgumentOutOfRangeException();
                    }
                }
            }

        public string AcceptCaption
            {
            get
                {
                switch (Current)
                    {
                    case Page.Device:
                        return "Apply Changes";
                    case Page.Option:
                        return "Accept";
                    default:
                        return "<AcceptLabel>";
                    }
                }
            }

        public string CancelCaption
            {
            get
                {
                switch (Current)
                    {
                    case Page.Device:
                        return "Close";
                    case Page.Option:
                        return "Cancel";
                    default:
                        return "<CancelLabel>";
                    }
                }
            }

        public string Version
            {
            get
                {
                // Returns null when the assembly name carries no version.
                return Assembly.GetExecutingAssembly().GetName().Version?.ToString();
                }
            }

        /// <summary>
        /// On the options page, Accept saves the interface settings and then goes back to the
        /// device page. On the device page, it applies all device changes and stays there.
        /// </summary>
        private void Accept()
            {
            switch (Current)
                {
                case Page.Device:
                    DeviceList.ApplyAllCmd.Execute(null);
                    break;
                case Page.Option:
                    NetIfaceList.PersistCmd.Execute(null);
                    Toggle();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                }
            }

        /// <summary>
        /// On the options page, Cancel reloads the interface list from the provider and returns to
        /// the device page. On the device page, it closes the application.
        /// </summary>
        private void Cancel()
            {
            switch (Current)
                {
                case Page.Device:
                    new ApplicationCloseCommand().Execute(null);
                    break;
                case Page.Option:
                    NetIfaceList.RefreshCmd.Execute(null);
                    Toggle();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                }
            }

        private void Toggle()
            {
            // Any page other than Device toggles to Device.
            Current = Current == Page.Device ? Page.Option : Page.Device;
            }

        /// <summary>
        /// Opens the configured help address through the shell. Nothing happens when no address is
        /// set, and any failure to start the process shows a message box instead of propagating.
        /// </summary>
        private void Help()
            {
            var uri = Properties.Settings.Default.HelpUri;
            if (uri != null)
                {
                try
                    {
                    Process.Start(uri);
                    }
                catch
                    {
                    MessageBox.Show("Web browser would not start.");
                    }
                }
            }
        }
    }
