/*
 * Top-level view model that joins the device and interface lists with accept and cancel commands
 * and their captions.
 */
using System;
using System.Windows.Input;

namespace DalroTo.LorriVel.ViewModel.Interfaces
{
    public interface IMainViewModel
    {
        ICommand CancelAllCmd { get; }
        ICommand AcceptAllCmd { get; }
        String AcceptCaption { get; }
        String CancelCaption { get; }
        IDeviceListViewModel DeviceList { get; }
        INetIfaceListViewModel NetIfaceList { get; }
    }
}
