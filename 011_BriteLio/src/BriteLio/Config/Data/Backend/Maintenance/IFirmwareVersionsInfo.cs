/*
 * Exposes the device's firmware version, hardware version, persistence size and unique id. A fetch
 * sends these values through a caller-supplied HttpClient, and the cache can be refreshed
 * asynchronously and checked for staleness.
 */
using BriteLio.Transport.Models.Maintenance;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BriteLio.Config.Data.Backend.Maintenance
{
    public interface IFirmwareVersionsInfo
    {
        string FirmwareVersion { get; }
        string HardwareVersion { get; }
        long PersistenceSizeBytes { get; }
        string UniqueId { get; }
        Task<string> FetchFirmwareVersionsInfo(HttpClient httpClient, string firmwareVersion, string hardwareVersion, long persistenceSizeBytes, string uniqueId, CancellationToken cancellationToken);
        /// <summary>
        /// The cached read receives a callback that it can use to start a background refresh
        /// instead of fetching inline.
        /// </summary>
        FirmwareVersionEntry ReadCachedApplicableFirmwareVersionsInfo(System.Action triggerBackgroundRefresh);
        Task RefreshCacheAsync(HttpClient httpClient, CancellationToken cancellationToken);
        HttpClient CreateHttpClientWithProxy();
        bool IsCacheStale();
    }
}
