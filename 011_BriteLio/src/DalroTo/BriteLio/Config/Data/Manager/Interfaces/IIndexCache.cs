/*
 * Stores a cached string and a version string, each set and read through its own pair of methods.
 */
namespace DalroTo.BriteLio.Config.Data.Manager.Interfaces
{
    public interface IIndexCache
    {
        void SetCached(string toCache);
        string GetCached();

        void SetVersion(string version);
        string GetVersion();
    }
}
