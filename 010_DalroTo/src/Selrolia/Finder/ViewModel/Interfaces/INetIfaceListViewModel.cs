/*
 * Observable list of interface items, with persist and refresh commands.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace DalroTo.Selrolia.Finder.ViewModel.Interfaces
{
    public interface INetIfaceListViewModel
    {
        ObservableCollection<INetIfaceItemViewModel> NetIfaceItemViewModels { get; }
        ICommand PersistCmd { get; }
        ICommand RefreshCmd { get; }
    }
}
