/*
 * Keeps an observable list of network interface item view models, built from the configuration
 * provider in App.Container, and offers two commands. Refresh replaces the list with one item per
 * merged configuration. Persist writes back the models of the items whose Active flag is false.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DalroTo.LorriVel.Model.Interfaces;
using DalroTo.LorriVel.View.Commands;

namespace DalroTo.LorriVel.ViewModel
{
    public class NetIfaceListViewModel : ViewModelBase, Interfaces.INetIfaceListViewModel
        {
        public ObservableCollection<Interfaces.INetIfaceItemViewModel> NetIfaceItemViewModels
            {
            get;
            } = new ObservableCollection<Interfaces.INetIfaceItemViewModel>();

        /// <summary>
        /// The commands are created first, then GenerateDesignData runs and Refresh follows.
        /// Because Refresh clears the collection first, anything added before it is removed, and
        /// the list ends up holding the provider's configurations.
        /// </summary>
        public NetIfaceListViewModel()
            {
            PersistCmd = new RelayCommand(Persist);
            RefreshCmd = new RelayCommand(Refresh);
            GenerateDesignData();
            Refresh();
            }

        protected override void GenerateDesignDataIntern()
            {
            // Each sample item is resolved from the container and then has its fields overwritten.
            var nii = App.Container.Resolve<Interfaces.INetIfaceItemViewModel>();
            nii.Name = "vEthernet (TPMS External)";
            nii.Desc = "Hyper-V Virtual Ethernet Adapter";
            nii.Address = "192.168.144.246";
            NetIfaceItemViewModels.Add(nii);

            nii = App.Container.Resolve<Interfaces.INetIfaceItemViewModel>();
            nii.Name = "vEthernet (TPMS Internal)";
            nii.Desc = "Hyper-V Virtual Ethernet Adapter";
            nii.Address = "100.100.100.10";
            NetIfaceItemViewModels.Add(nii);
            }

        private void Refresh()
            {
            NetIfaceItemViewModels.Clear();

            // Aggregate uses the collection itself as the seed, so each step adds to it and
            // returns the same collection, and the final result is discarded.
            App.Container.Resolve<INetIfaceConfigurationProvider>().MergedConfigurations.Aggregate(
                NetIfaceItemViewModels,
                (a, m) =>
                    {
                    // The configuration is passed as a typed argument, so the container can fill
                    // the item constructor that takes a NetIfaceConfiguration.
                    a.Add(App.Container.Resolve<Interfaces.INetIfaceItemViewModel>(new Castle.MicroKernel.Arguments().AddTyped(m)));
                    return a;
                    });
            }

        private void Persist()
            {
            // Replaces the provider's persisted set with a new array of the inactive items'
            // models. When every item is active, an empty array is stored.
            App.Container.Resolve<INetIfaceConfigurationProvider>().PersistedConfigurations =
                NetIfaceItemViewModels
                    .Where(m => !m.Active)
                    .Select(m => m.Model)
                    .ToArray();
            }

        public System.Windows.Input.ICommand PersistCmd
            {
            get;
            }

        public System.Windows.Input.ICommand RefreshCmd
            {
            get;
            }
        }
    }
