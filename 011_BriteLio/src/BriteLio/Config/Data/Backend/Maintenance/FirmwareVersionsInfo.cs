using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Maintenance;
using Flurl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BriteLio.Config.Data.Backend.Maintenance
{
    /// <summary>
    /// Service for fetching and caching firmware versions information.
    /// Implements async fetching and atomic cache writes with proper error handling and concurrency protection.
    /// </summary>
    public class FirmwareVersionsInfo : IFirmwareVersionsInfo
    {
        /// <summary>
        /// A cache file whose last write time is this many hours or more in the past counts as
        /// stale, so one exactly 48 hours old is already stale.
        /// </summary>
        public const int CacheMaxAgeHours = 48;
        // Timeout for firmware versions fetch request.
        public const int RequestTimeoutSeconds = 300;

        private readonly IHost _host;
        private readonly IFileSystem _fs;
        private readonly ILogHandler _log;
        private readonly ISettings _settings;
        private readonly IMaintenanceDataManager _maintenanceDataManager;
        private readonly IFirmwareVersionsInfoParser _firmwareVersionsInfoParser;

        /// <summary>
        /// Each device fact is probed once, on first access, and then kept for the life of this
        /// instance. That includes a null or -1 result from a failed probe. With the default Lazy
        /// mode, concurrent first reads run the probe only once, and an exception thrown by the
        /// probe is cached and rethrown on every later access.
        /// </summary>
        private readonly Lazy<string> _firmwareVersion;
        private readonly Lazy<string> _hardwareVersion;
        private readonly Lazy<long> _persistenceSizeBytes;
        private readonly Lazy<string> _uniqueId;

        // Lock object for thread-safe cache operations
        private readonly object _cacheLock = new object();

        public string FirmwareVersion => _firmwareVersion.Value;
        public string HardwareVersion => _hardwareVersion.Value;
        public long PersistenceSizeBytes => _persistenceSizeBytes.Value;
        public string UniqueId => _uniqueId.Value;

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareVersionsInfo"/> class.
        /// </summary>
        /// <param name="host">The hosting interface.</param>
        /// <param name="fs">The file system interface.</param>
        /// <param name="logService">The logging service.</param>
        /// <param name="settings">The settings interface.</param>
        /// <param name="maintenanceDataManager">The maintenance data manager.</param>
        /// <param name="firmwareVersionsInfoParser">The version parser interface.</param>
        /// <exception cref="ArgumentNullException">Thrown if any parameter is null.</exception>
        public FirmwareVersionsInfo(
            IHost host,
            IFileSystem fs,
            ILogService logService,
            ISettings settings,
            IMaintenanceDataManager maintenanceDataManager,
            IFirmwareVersionsInfoParser firmwareVersionsInfoParser)
        {
            _host = host ?? throw new ArgumentNullException(nameof(host));
            _fs = fs ?? throw new ArgumentNullException(nameof(fs));
            _log = logService?.GetHandler<FirmwareVersionsInfo>(this) ?? throw new ArgumentNullException(nameof(logService));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _maintenanceDataManager = maintenanceDataManager ?? throw new ArgumentNullException(nameof(maintenanceDataManager));
            _firmwareVersionsInfoParser = firmwareVersionsInfoParser ?? throw new ArgumentNullException(nameof(firmwareVersionsInfoParser));

            // Passing the factories keeps the constructor free of shell and file-system calls; the
            // probes run only when a property is first read.
            _firmwareVersion = new Lazy<string>(CalcFirmwareVersion);
            _hardwareVersion = new Lazy<string>(CalcHardwareVersion);
            _persistenceSizeBytes = new Lazy<long>(CalcPersistenceSizeBytes);
            _uniqueId = new Lazy<string>(CalcUniqueId);
        }

        /// <summary>
        /// Fetches firmware versions info from the remote server asynchronously.
        /// </summary>
        /// <param name="httpClient">The HTTP client to use for the request.</param>
        /// <param name="cancellationToken">Cancellation token to abort the request.</param>
        /// <returns>JSON string containing firmware versions info.</returns>
        /// <exception cref="ArgumentNullException">Thrown if httpClient is null.</exception>
        /// <exception cref="Exception"/>
        public async Task<string> FetchFirmwareVersionsInfo(
            HttpClient httpClient,
            string firmwareVersion,
            string hardwareVersion,
            long persistenceSizeBytes,
            string uniqueId,
            CancellationToken cancellationToken)
        {
            if (httpClient == null)
                throw new ArgumentNullException(nameof(httpClient));

            // An unset URI setting throws here, before anything is logged or sent.
            string versionsUrl = _settings.FirmwareUpdateVersionsJsonUri
                ?? throw new ArgumentNullException(nameof(versionsUrl));

            // Only https URLs are accepted; any other scheme throws before a request is made.
            if (!versionsUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("versionsUrl must start with 'https://'", nameof(versionsUrl));

            // Without a current version the result is an empty JSON array rather than an
            // exception. RefreshCacheAsync then writes "[]", the cache counts as fresh for the
            // next 48 hours, and the parser returns null for it.
            if (String.IsNullOrWhiteSpace(firmwareVersion))
            {
                _log.Warning("Cannot fetch firmware versions info without current firmware version");
                return "[]";
            }

            _log.Debug($"Current firmware version: {firmwareVersion}");

            // A null hardware version or id becomes an empty string, so every query key is always
            // sent; a device with unknown hardware and size sends hwVersion= and
            // persistenceSize=-1. HttpClient.Timeout can only be set before the client sends its
            // first request, so the client passed in must be unused.
            try
            {
                // Send current firmware version as query parameter
                var url = versionsUrl
                    .SetQueryParam("swVersion", $"{firmwareVersion}", nullValueHandling: NullValueHandling.Remove)
                    .SetQueryParam("hwVersion", $"{hardwareVersion ?? String.Empty}", nullValueHandling: NullValueHandling.Remove)
                    .SetQueryParam("persistenceSize", persistenceSizeBytes, nullValueHandling: NullValueHandling.Remove)
                    .SetQueryParam("id", $"{uniqueId ?? String.Empty}", nullValueHandling: NullValueHandling.Remove);

                // Set timeout on the HttpClient to limit context/handler coupling
                httpClient.Timeout = TimeSpan.FromSeconds(RequestTimeoutSeconds);

                // Use HttpResponseMessage on the HttpClient directly and pass the cancellation token to the request
                using HttpResponseMessage response = await httpClient.GetAsync(url, cancellationToken);
                // A non-success status throws HttpRequestException, which the generic handler logs
                // and rethrows; RefreshCacheAsync then writes nothing and the old cache stays.
                response.EnsureSuccessStatusCode();

                // read the response body as a string and return it
                return await response.Content.ReadAsStringAsync(cancellationToken);
            }
            catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
            {
                // The filter separates the HttpClient timeout, which surfaces as a cancellation
                // while the caller's token is not cancelled, from a cancellation by the caller,
                // which reaches the generic handler and is rethrown unchanged.
                _log.Error($"Request to '{versionsUrl}' timed out after {RequestTimeoutSeconds} seconds");
                throw new TimeoutException($"Request to '{versionsUrl}' timed out after {RequestTimeoutSeconds} seconds");
            }
            catch (Exception ex)
            {
                // Every other failure is logged and rethrown with its original stack, never
                // swallowed.
                _log.Error($"Failed to fetch/parse firmware versions from '{versionsUrl}': {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Returns a cached firmware version apropriate for this device, if present.
        /// 
        /// First checks the cache file for the data and, if found, returns a cached
        /// <see cref="FirmwareVersionEntry"/> instance.
        /// 
        /// After reading the cache, checks if the cache is stale and, if so, triggers
        /// an asynchronous update of the cached firmware versions info.
        /// 
        /// This method - and its caller - should NOT wait for <paramref name="triggerBackgroundRefresh"/>
        /// to complete. This means the first access may return outdated information.
        /// </summary>
        /// <param name="triggerBackgroundRefresh">Action to trigger running RefreshCacheAsync in the background.</param>
        /// <returns>
        /// Firmware information structure for the currently applicable version. Or <code>null</code>.
        /// </returns>
        public FirmwareVersionEntry ReadCachedApplicableFirmwareVersionsInfo(Action triggerBackgroundRefresh)
        {
            // Read from cache without exception to avoid crashing API
            string cachedJson;
            bool isStale;

            // Reading the content and its age under the lock that guards the write keeps both from
            // coming from different writes within this instance; the lock does not cover other
            // processes.
            lock (_cacheLock)
            {
                cachedJson = ReadCacheFile();
                isStale = IsCacheStale();
            }

            // The refresh is only requested, never awaited, and it is requested before the empty
            // check so a missing cache still gets filled for a later call.
            if (isStale)
            {
                _log.Debug("Cache is stale or missing, triggering background refresh");
                // A null trigger is allowed and simply skips the refresh.
                triggerBackgroundRefresh?.Invoke();
            }

            // Returning here keeps the parser, which throws on blank input, from being called for
            // a missing or empty cache.
            if (String.IsNullOrWhiteSpace(cachedJson))
            {
                _log.Debug("No cached firmware versions available");
                return null;
            }

            try
            {
                // Reading these properties may run the device probes on first use, including an
                // lsblk shell call.
                return _firmwareVersionsInfoParser
                    .PickApplicableFirmwareVersionsInfo(
                        cachedJson,
                        FirmwareVersion,
                        HardwareVersion,
                        PersistenceSizeBytes
                    );
            }
            catch (Exception ex)
            {
                // Malformed cached data yields null rather than an error for the API caller; a
                // corrupt file that is still fresh keeps yielding null until it turns stale and is
                // refetched.
                _log.Warning($"Failed to parse cached firmware versions: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Refreshes the firmware versions cache by fetching new data and writing it atomically.
        /// </summary>
        /// <param name="httpClient">The HTTP client to use for fetching.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <exception cref="ArgumentNullException">Thrown if httpClient is null.</exception>
        public async Task RefreshCacheAsync(HttpClient httpClient, CancellationToken cancellationToken)
        {
            if (httpClient == null)
                throw new ArgumentNullException(nameof(httpClient));

            // The fetch runs outside the lock, so readers are not blocked for up to the 300-second
            // timeout; if it throws, nothing is written and the previous cache is kept.
            var json = await FetchFirmwareVersionsInfo(
                httpClient, FirmwareVersion, HardwareVersion, PersistenceSizeBytes, UniqueId, cancellationToken);
            lock (_cacheLock)
            {
                // Only the write is serialised; two overlapping refreshes both write and the later
                // write wins.
                WriteCacheFile(json);
            }
            _log.Information("Firmware versions cache updated successfully");
        }

        /// <summary>
        /// Determines if the firmware versions cache file is stale.
        /// The cache file age time based on its last modified time.
        /// It is considered stale if the file does not exist or if it is older than 48 hours.
        /// </summary>
        /// <returns>
        /// True if the cache is stale or missing, false if the cache file exists and is fresh.
        /// </returns>
        public bool IsCacheStale()
        {
            try
            {
                // A null time means there is no cache file and is treated as stale.
                DateTime? cacheLastUpdated = _fs.ReadLastWriteTimeUtc(_settings.FirmwareUpdateVersionsCachePath);

                if (cacheLastUpdated == null) return true;

                // Up to five minutes of clock skew are tolerated; a time further ahead counts as
                // stale, so a future timestamp cannot keep the cache fresh forever. Example:
                // written 47.5 hours ago is fresh, 48 hours ago is stale.
                var checkTime = DateTime.UtcNow;

                // If timestamp is drastically in future (tampering or clock issue)
                // consider it stale and rewrite
                if (cacheLastUpdated > checkTime.AddMinutes(5))
                {
                    _log.Debug("Cache file has future timestamp, considering stale");
                    return true;
                }

                // Check if timestamp is stale
                return ((checkTime - cacheLastUpdated)?.TotalHours >= CacheMaxAgeHours);
            }
            catch (Exception ex)
            {
                _log.Debug($"Error checking cache staleness: {ex.Message}");
                // Any error while checking counts as stale, so a refresh is requested instead of
                // failing the read.
                return true;
            }
        }

        /// <summary>
        /// Creates a new HttpClient configured with proxy if available from environment.
        /// </summary>
        /// <returns>A configured HttpClient instance.</returns>
        public HttpClient CreateHttpClientWithProxy()
        {
            // The caller owns and must dispose the returned client. A new client is created on
            // every call, which also lets FetchFirmwareVersionsInfo set its Timeout.
            string proxyUrl = _host.GetEnvironmentHttpProxy();

            if (!string.IsNullOrWhiteSpace(proxyUrl))
            {
                try
                {
                    // An invalid proxy address makes WebProxy throw here, and the client is then
                    // created without a proxy.
                    var handler = new HttpClientHandler
                    {
                        Proxy = new System.Net.WebProxy(proxyUrl),
                        UseProxy = true
                    };
                    _log.Debug($"Using proxy: {proxyUrl}");
                    return new HttpClient(handler);
                }
                catch (Exception ex)
                {
                    _log.Warning($"Failed to configure proxy '{proxyUrl}': {ex.Message}. Proceeding without proxy.");
                }
            }

            return new HttpClient();
        }

        // ==================== Private Cache Operations ====================

        /// <summary>
        /// Reads the cache file atomically into a string.
        /// Returns null if file does not exist or on read error.
        /// </summary>
        private string ReadCacheFile()
        {
            try
            {
                // Called only under _cacheLock; a missing file or any read error gives null, which
                // callers treat as no cache.
                if (!_fs.FileExists(_settings.FirmwareUpdateVersionsCachePath))
                    return null;

                return _fs.ReadAllText(_settings.FirmwareUpdateVersionsCachePath);
            }
            catch (Exception ex)
            {
                _log.Debug($"Error reading cache file: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Writes the cache file atomically using a temp file and rename.
        /// </summary>
        /// <param name="json">JSON content to write.</param>
        private void WriteCacheFile(string json)
        {
            var targetPath = _settings.FirmwareUpdateVersionsCachePath;

            try
            {
                // If the atomic write fails, the fallback writes in place, so the replacement is
                // no longer a single rename. The first failure is only logged; an exception leaves
                // this method only if the direct write also fails.
                WriteCacheFileAtomic(json, targetPath);
            }
            catch (Exception ex)
            {
                _log.Warning($"Atomic write failed, falling back to direct write: {ex.Message}");

                try
                {
                    _fs.WriteAllText(targetPath, json);
                }
                catch (Exception ex2)
                {
                    _log.Error($"Error writing cache file: {ex2.Message}");
                    throw;
                }
            }
        }

        private void WriteCacheFileAtomic(string json, string targetPath)
        {
            // Determine the target directory and file name; fall back to current directory if needed
            var targetDirectory = System.IO.Path.GetDirectoryName(targetPath);
            // GetDirectoryName returns an empty string for a bare file name such as
            // "versions.json", so the temp file then goes into the current directory.
            if (string.IsNullOrEmpty(targetDirectory))
            {
                targetDirectory = ".";
            }

            var targetFileName = System.IO.Path.GetFileName(targetPath);

            // Create a temp file in the target directory with a name derived from the target file to make cleanup easier
            using var tempFile = _fs.MakeTempFile(targetDirectory, targetFileName);

            // The content is fully written to the temp file before the rename, so a failed write
            // leaves the old cache untouched.
            _fs.WriteAllText(tempFile.Path, json);
            // Overwrite is true so an existing cache file is replaced.
            _fs.RenameFile(tempFile.Path, targetPath, true);
        }

        /// <summary>
        /// Calculates the current firmware version from the maintenance data manager.
        /// </summary>
        /// <returns>Firmware verions found in system status. Or null on failure.</returns>
        private string CalcFirmwareVersion()
        {
            // "N/A" is the placeholder MaintenanceDataBackend reports for a missing or blank
            // version file, so it counts as unknown like a blank value.
            string firmwareVersion = _maintenanceDataManager?.GetData()?.Firmware?.Trim();
            if (String.IsNullOrWhiteSpace(firmwareVersion) || firmwareVersion == "N/A")
            {
                _log.Warning("Unable to determine current firmware version");
                // A null firmware version makes the fetch return "[]" and the parser return null,
                // so no update is offered.
                return null;
            }

            return firmwareVersion;
        }

        /// <summary>
        /// Calculates the current hardware version from /proc/cpuinfo.
        /// the most specific hardware tag is the last one in the file.
        /// </summary>
        /// <returns>
        /// The value of the last "Revision" line.
        /// 
        /// Or null if some error occurs.
        /// </returns>
        private string CalcHardwareVersion()
        {
            string cpuInfo;
            try
            {
                cpuInfo = _fs.ReadAllText("/proc/cpuinfo");
            }
            catch (System.IO.IOException ex)
            {
                _log.Warning($"Unable to read '/proc/cpuinfo': {ex.Message}");
                return null;
            }
            
            // The match is a case-sensitive substring test and the last matching line wins.
            // Example: "Revision\t: 1234" gives "1234".
            var revisionLine = cpuInfo?.Split('\n').LastOrDefault(line => line.Contains("Revision"));

            if (String.IsNullOrWhiteSpace(revisionLine))
            {
                _log.Warning("No revision found");
                return null;
            }

            // Guard against unexpected line format
            string[] parts = revisionLine.Split(':', 2);
            // Splitting into at most two parts keeps any further colons inside the value.
            if (parts.Length < 2)
            {
                _log.Warning($"Revision line '{revisionLine}' is not in the expected 'key : value' format");
                return null;
            }

            string hwVersion = parts[1].Trim();
            if (String.IsNullOrWhiteSpace(hwVersion))
            {
                _log.Warning($"Revision line '{revisionLine}' does not contain a revision value");
                return null;
            }

            return hwVersion;
        }

        /// <summary>
        /// Calculates the persistence size in bytes by querying the block device size.
        /// </summary>
        /// <returns>
        /// Size in bytes of block device /dev/mmcblk0. Or -1 if some error occurs.
        /// </returns>
        private long CalcPersistenceSizeBytes()
        {
            string BlockPath = "/dev/mmcblk0";

            // Get from the block device if available (Linux-specific)
            // Query the block device size explicitly.
            ShellResult cmd = _host.Shell.RunCommand("lsblk", new string[] {
                "--bytes", "--nodeps", "--noheadings", "--output", "SIZE",
                "--", BlockPath  // IMPORTANT: "--" terminates option parsing;
                                 // prevents an option-like BlockPath from being parsed as extra options
            });

            // Parse output into expected parameters
            if ((cmd.ExitCode != 0) || String.IsNullOrWhiteSpace(cmd.Output))
            {
                _log.Warning($"Unable to find persistence size: lsblk returned {cmd.ExitCode}: {cmd.Errors}");
                // -1 means unknown size; the parser skips the persistence check for any size that
                // is not positive.
                return -1;
            }

            // Only the first output line is used. Example: output "15931539456\n" gives
            // 15931539456.
            string sizeString = cmd.Output.Split("\n")[0].Trim();

            try
            {
                return long.Parse(sizeString);
            }
            catch (Exception ex)
            {
                _log.Warning($"Unable to parse persistence size value in '{sizeString}': {ex.Message}");
                return -1;
            }
        }

        /// <summary>
        /// Calculates a unique ID string based on the eth0 MAC address
        /// by precomputing a salted SHA256 hash of MAC
        /// and stripping the string to suit API constraints.
        /// </summary>
        /// <returns>
        /// a4b197f6350455 or null.
        /// </returns>
        private string CalcUniqueId()
        {
            // The id is the first 14 characters of the uppercase hex SHA-256 digest, which is 7 of
            // its 32 bytes, lowercased. The same MAC string always gives the same id; changing the
            // salt text or the MAC format returned by GetEth0MAC changes it.
            string mac = _host.GetEth0MAC();
            if (mac == null)
            {
                _log.Warning("Unable to obtain MAC address");
                return null;
            }

            // Use SHA-256 for a deterministic, uniformly-distributed fingerprint
            // Convert SHA256 to a lowercase Hex string
            return Convert.ToHexString(
                SHA256.HashData(Encoding.UTF8.GetBytes($"BriteLio_FirmwareVersionsInfo_UniqueId_Salt-{mac}"))
            ).Substring(0,14).ToLowerInvariant();
        }
    }
}
