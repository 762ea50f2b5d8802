/*
 * Wraps one NetIfaceConfiguration for binding. Each property reads and writes the wrapped model
 * directly, so an edit changes that model object at once. A change notification is raised only
 * when the new value differs from the stored one. The Model property exposes the same instance, so
 * the list view model can collect and persist it.
 */
namespace DalroTo.LorriVel.ViewModel
{
    public class NetIfaceItemViewModel : ViewModelBase, Interfaces.INetIfaceItemViewModel
        {
        /// <summary>
        /// Falls back to a fixed sample configuration when no model is given.
        /// </summary>
        public NetIfaceItemViewModel()
            : this(new Model.NetIfaceConfiguration { Active = true, Name = "Etheret", Address = "100.100.100.10", Desc = "Work" })
            {
            }

        public NetIfaceItemViewModel(Model.NetIfaceConfiguration model)
            {
            Model = model;
            }

        public bool Active
            {
            get
                {
                return Model.Active;
                }
            set
                {
                if (value == Model.Active)
                    return;
                Model.Active = value;
                // Property names are passed as literal strings, so renaming a property also needs
                // the matching string changed.
                OnPropertyChanged("Active");
                }
            }

        public string Name
            {
            get
                {
                return Model.Name;
                }
            set
                {
                if (value == Model.Name)
                    return;
                Model.Name = value;
                OnPropertyChanged("Name");
                }
            }

        public Model.NetIfaceConfiguration Model
            {
            get;
            }

        public string Desc
            {
            get
                {
                return Model.Desc;
                }
            set
                {
                if (value == Model.Desc)
                    return;
                Model.Desc = value;
                OnPropertyChanged("Desc");
                }
            }

        public string Address
            {
            get
                {
                return Model.Address;
                }
            set
                {
                if (value == Model.Address)
                    return;
                Model.Address = value;
                OnPropertyChanged("Address");
                }
            }
        }
    }
