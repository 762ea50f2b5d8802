using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DalroTo.Selrolia.Finder.Model.Interfaces;
using DalroTo.Selrolia.Finder.View.Commands;
using DalroTo.Selrolia.Finder.ViewModel.Interfaces;

namespace DalroTo.Selrolia.Finder.ViewModel
{
    /// <summary>
    /// Lists local network interfaces from the configuration provider and stores the chosen state
    /// back to it.
    /// </summary>
    public class NetIfaceListViewModel : ViewModelBase, INetIfaceListViewModel
    {
        public ObservableCollection<INetIfaceItemViewModel> NetIfaceItemViewModels { get; } =
            new ObservableCollection<INetIfaceItemViewModel>();

        public NetIfaceListViewModel()
        {
            PersistCmd = new RelayCommand(Persist);
            RefreshCmd = new RelayCommand(Refresh);
            // Design data is replaced straight away by Refresh, which clears the list first.
            GenerateDesignData();
            Refresh();
        }

        protected override void GenerateDesignDataIntern()
        {
            var item1 = App.Container.Resolve<INetIfaceItemViewModel>();
            item1.Name = @"vEthernet (ALNEREN External)";
            item1.Desc = @"Hyper-V Virtual Ethernet Adapter";
            item1.Address = @"192.168.144.246";
            NetIfaceItemViewModels.Add(item1);

            var item2 = App.Container.Resolve<INetIfaceItemViewModel>();
            item2.Name = @"vEthernet (ALNEREN Internal)";
            item2.Desc = @"Hyper-V Virtual Ethernet Adapter";
            item2.Address = @"100.100.100.10";
            NetIfaceItemViewModels.Add(item2);
        }

        private void Refresh()
        {
            NetIfaceItemViewModels.Clear();
            // Each merged configuration becomes one item; the collection itself is the seed, so
            // items are added in place.
            App.Container.Resolve<INetIfaceConfigurationProvider>().MergedConfigurations.Aggregate(
                NetIfaceItemViewModels,
                (a, m) =>
                {
                    a.Add(App.Container.Resolve<INetIfaceItemViewModel>(m));
                    return a;
                }
            );
        }

        private void Persist()
        {
            // Only inactive interfaces are stored, so the persisted set records the interfaces to
            // exclude; an empty result stores an empty array.
            App.Container.Resolve<INetIfaceConfigurationProvider>().PersistedConfigurations =
                NetIfaceItemViewModels.Where(m => !m.Active).Select(m => m.Model).ToArray();
        }

        public ICommand PersistCmd { get; }
        public ICommand RefreshCmd { get; }
    }
}
