/*
 * Holds one cached string and one version string in memory for the life of the instance. Both
 * start as null, each setter replaces the previous value, and the two values are not linked.
 */
namespace DalroTo.BriteLio.Config.Data.Manager
{
    using Interfaces;

    public class IndexCache : IIndexCache
    {
        private string indexCache = null;
        private string versionCached = null;

        public void SetCached(string toCache)
        {
            indexCache = toCache;
        }

        public string GetCached()
        {
            return indexCache;
        }

        public void SetVersion(string version)
        {
            versionCached = version;
        }

        public string GetVersion()
        {
            return versionCached;
        }
    }
}
