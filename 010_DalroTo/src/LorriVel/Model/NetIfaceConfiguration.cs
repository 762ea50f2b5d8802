/*
 * Plain data holder for one network interface's address, active flag, name and description, which
 * NetIfaceItemViewModel edits and the list view model persists.
 */
namespace DalroTo.LorriVel.Model
    {
    public class NetIfaceConfiguration
        {
        public string Address
            {
            get;
            set;
            }

        public bool Active
            {
            get;
            set;
            }

        public string Name
            {
            get;
            set;
            }

        public string Desc
            {
            get;
            set;
            }
        }
    }
