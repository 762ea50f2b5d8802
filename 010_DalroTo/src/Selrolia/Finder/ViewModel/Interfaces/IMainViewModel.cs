/*
 * Top-level view model with accept and cancel commands and their captions, plus the device list
 * and interface list children.
 */
using System.Windows.Input;

namespace DalroTo.Selrolia.Finder.ViewModel.Interfaces
{
    public interface IMainViewModel
    {
        ICommand CancelAllCmd { get; }
        ICommand AcceptAllCmd { get; }
        string AcceptCaption { get; }
        string CancelCaption { get; }
        IDeviceListViewModel DeviceList { get; }
        INetIfaceListViewModel NetIfaceList { get; }
    }
}
