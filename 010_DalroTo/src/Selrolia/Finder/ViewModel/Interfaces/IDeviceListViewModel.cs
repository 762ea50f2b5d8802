/*
 * Device list view model: discover, apply-all and abort commands, busy-state flags, an observable
 * device collection and the discovery settings.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace DalroTo.Selrolia.Finder.ViewModel.Interfaces
{
    public interface IDeviceListViewModel
    {
        ICommand ApplyAllCmd { get; }
        ICommand DiscoverCmd { get; }
        ICommand AbortAllCmd { get; }
        bool IsIdle { get; }
        bool IsWorking { get; }
        ObservableCollection<IDeviceItemViewModel> DeviceItemViewModels { get; }

        IDiscoveryViewModel Discovery { get; set; }
    }
}
