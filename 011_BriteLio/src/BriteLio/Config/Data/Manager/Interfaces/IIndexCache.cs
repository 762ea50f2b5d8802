/*
 * Holds one cached string that can be set and read back.
 */
namespace BriteLio.Config.Data.Manager.Interfaces
{
    public interface IIndexCache
    {
        void SetCached(string toCache);
        string GetCached();
    }
}
