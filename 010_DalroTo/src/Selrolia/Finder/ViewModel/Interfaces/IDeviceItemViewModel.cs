/*
 * Bindable view model for one discovered device. It holds editable address fields as strings and
 * commands to apply, browse or identify. Its events pass the device item, or a MAC string, to
 * listeners.
 */
using System;
using System.Windows.Input;

namespace DalroTo.Selrolia.Finder.ViewModel.Interfaces
{
    public delegate void ApplyCfg(IDeviceItemViewModel device);

    public interface IDeviceItemViewModel : IViewModelBase
    {
        string Physical { get; set; }
        string Hostname { get; set; }
        string Netmask { get; set; }
        string Address { get; set; }
        string Gateway { get; set; }
        bool IsReadOnly { get; set; }
        Uri AdminUri { get; }

        event ApplyCfg ApplyCfgEvent;

        ICommand ApplyOneCmd { get; set; }
        ICommand BrowseToCmd { get; set; }
        ICommand IdentifyCmd { get; set; }

        bool IsApplyEnabled { get; }
        event Identify IdentifyEvent;
    }
}
