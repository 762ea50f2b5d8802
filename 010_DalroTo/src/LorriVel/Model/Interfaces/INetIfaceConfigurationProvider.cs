/*
 * Network interface configurations: a read-only merged set and a settable persisted set.
 */
using System.Net.NetworkInformation;

namespace DalroTo.LorriVel.Model.Interfaces
{
    public interface INetIfaceConfigurationProvider
    {
        NetIfaceConfiguration[] MergedConfigurations { get; }
        NetIfaceConfiguration[] PersistedConfigurations { get; set; }
    }
}
