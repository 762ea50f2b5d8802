using DalroTo.Selrolia.Finder.Model;
using DalroTo.Selrolia.Finder.ViewModel.Interfaces;

namespace DalroTo.Selrolia.Finder.ViewModel
{
    /// <summary>
    /// Wraps a NetIfaceConfiguration; each property writes straight through to the model and raises
    /// change notification only when the value differs.
    /// </summary>
    public class NetIfaceItemViewModel : ViewModelBase, INetIfaceItemViewModel
    {
        /// <summary>
        /// Parameterless constructor supplies sample values for use without a model.
        /// </summary>
        public NetIfaceItemViewModel() : this(new NetIfaceConfiguration
        {
            Active = true,
            Name = "Etheret",
            Address = "100.100.100.10",
            Desc = "Work"
        })
        {
        }

        public NetIfaceItemViewModel(NetIfaceConfiguration model)
        {
            Model = model;
        }

        public bool Active
        {
            get => Model.Active;
            set
            {
                if (value == Model.Active) return;
                Model.Active = value;
                OnPropertyChanged();
            }
        }

        public string Name
        {
            get => Model.Name;
            set
            {
                if (value == Model.Name) return;
                Model.Name = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The shared model object is what NetIfaceListViewModel hands to the provider on persist,
        /// so edits here reach the persisted data.
        /// </summary>
        public NetIfaceConfiguration Model { get; }

        public string Desc
        {
            get => Model.Desc;
            set
            {
                if (value == Model.Desc) return;
                Model.Desc = value;
                OnPropertyChanged();
            }
        }

        public string Address
        {
            get => Model.Address;
            set
            {
                if (value == Model.Address) return;
                Model.Address = value;
                OnPropertyChanged();
            }
        }
    }
}
