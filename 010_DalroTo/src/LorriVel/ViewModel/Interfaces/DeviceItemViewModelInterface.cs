/*
 * Per-device view model with editable network settings and commands to apply, browse and identify.
 * Its events let a parent act on one device.
 */
using System;

using DalroTo.LorriVel.Discovery.Manager;
using System.Windows.Input;

namespace DalroTo.LorriVel.ViewModel.Interfaces
{
    public delegate void ApplyCfg(IDeviceItemViewModel device);
    public delegate void Identify(String mac);

    public interface IDeviceItemViewModel : IViewModelBase, IDeviceItemModel
    {
        Uri AdminUri { get; }
        ICommand ApplyOneCmd { get; set; }
        ICommand BrowseToCmd { get; set; }
        /// <summary>
        /// Gateway, Address, Physical and Netmask are redeclared with setters, hiding the read-only
        /// IDeviceItemModel members of the same names.
        /// </summary>
        String Gateway { get; set; }
        ICommand IdentifyCmd { get; set; }
        String Address { get; set; }
        Boolean IsApplyEnabled { get; }
        Boolean IsReadOnly { get; set; }
        String Physical { get; set; }
        String Hostname { get; set; }
        String Netmask { get; set; }
        String Version { get; set; }

        event ApplyCfg ApplyCfgEvent;
        event Identify IdentifyEvent;
    }
}
