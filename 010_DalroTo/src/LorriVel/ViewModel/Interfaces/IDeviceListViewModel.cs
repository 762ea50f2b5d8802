/*
 * Device list view model with commands to discover, apply all and abort, busy flags, device items
 * and discovery settings.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace DalroTo.LorriVel.ViewModel.Interfaces
{
    public interface IDeviceListViewModel
    {
        ICommand ApplyAllCmd { get; }
        ICommand DiscoverCmd { get; }
        ICommand AbortAllCmd { get; }
        Boolean IsIdle { get; }
        Boolean IsWorking { get; }
        ObservableCollection<IDeviceItemViewModel> DeviceItemViewModels { get; }
        IDiscoveryViewModel Discovery { get; }
    }
}
