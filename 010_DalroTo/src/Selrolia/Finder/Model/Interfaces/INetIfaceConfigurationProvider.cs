/*
 * Supplies network interface configurations as a merged get-only view and a settable persisted
 * set.
 */
namespace DalroTo.Selrolia.Finder.Model.Interfaces
{
    public interface INetIfaceConfigurationProvider
    {
        NetIfaceConfiguration[] MergedConfigurations { get; }

        NetIfaceConfiguration[] PersistedConfigurations { get; set; }
    }
}
