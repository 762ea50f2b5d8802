/*
 * Interface list view model with observable items and commands to persist and to refresh the list.
 */
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using System.Windows.Input;

namespace DalroTo.LorriVel.ViewModel.Interfaces
{
    public interface INetIfaceListViewModel
    {
        ObservableCollection<INetIfaceItemViewModel> NetIfaceItemViewModels { get; }
        ICommand PersistCmd { get; }
        ICommand RefreshCmd { get; }
    }
}
