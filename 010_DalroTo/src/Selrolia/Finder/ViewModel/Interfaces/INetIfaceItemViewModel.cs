/*
 * Bindable text fields and an Active flag for one network interface, backed by its configuration
 * Model.
 */
using DalroTo.Selrolia.Finder.Model;

namespace DalroTo.Selrolia.Finder.ViewModel.Interfaces
{
    public interface INetIfaceItemViewModel
    {
        string Address { get; set; }
        string Desc { get; set; }
        string Name { get; set; }
        bool Active { get; set; }
        NetIfaceConfiguration Model { get; }
    }
}
