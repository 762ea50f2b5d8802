/*
 * Holds one index string and one version string in memory for each instance, with plain get and
 * set, no locking and no expiry; both stay null until set.
 */
using BriteLio.Config.Data.Manager.Interfaces;

namespace BriteLio.Config.Data.Manager
{
    public class IndexCache : IIndexCache
    {
        private string indexCache;
        private string versionCached;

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
