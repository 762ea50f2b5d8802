using BriteLio.Common.Logging;
using BriteLio.Transport.Models.Maintenance;
using Newtonsoft.Json;

using System;
using System.Linq;

namespace BriteLio.Config.Data.Backend.Maintenance
{
    /// <summary>
    /// Service for parsing versions provided by FetchFirmwareVersionsInfo().
    /// This is a stateless but CPU-intensive computation, that is why it is not directly
    /// part of the FirmwareVersionsInfo class.
    /// </summary>
    public class FirmwareVersionsInfoParser : IFirmwareVersionsInfoParser
    {
        private readonly ILogHandler _log;

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareVersionsInfoParser"/> class.
        /// </summary>
        /// <param name="logService">The logging service.</param>
        /// <exception cref="ArgumentNullException">Thrown if logService parameter is null.</exception>
        public FirmwareVersionsInfoParser(ILogService logService)
        {
            _log = logService?.GetHandler<FirmwareVersionsInfoParser>(this) ?? throw new ArgumentNullException(nameof(logService));
        }

        /// <summary>
        /// Computes the firmware information about the most recent version newer than <paramref name="firmwareVersion"/>
        /// in <paramref name="allVersionsJson"/>.
        /// </summary>
        /// <param name="allVersionsJson">
        /// UTF-8 JSON array of firmware version info structures from API or local cache.
        /// </param>
        /// <returns>
        /// Firmware information structure for the currently applicable version. Or <code>null</code>.
        /// </returns>
        public FirmwareVersionEntry PickApplicableFirmwareVersionsInfo(
            string allVersionsJson,
            string firmwareVersion,
            string hwVersion,
            long persistenceSizeBytes)
        {
            // These track the best candidate found so far and stay null when nothing applies.
            FirmwareVersionEntry mostRecentApplicable = null;
            Version highestVersion = null;

            // Parse and validate JSON
            if (String.IsNullOrWhiteSpace(allVersionsJson))
            {
                // Callers are expected to filter blank input first, as
                // ReadCachedApplicableFirmwareVersionsInfo does.
                throw new ArgumentException("allVersionsJson is null or whitespace", nameof(allVersionsJson));
            }

            FirmwareVersionEntry[] oFirmwareVersions;
            try
            {
                // A JSON null literal deserialises to null and is handled below; a non-array
                // document throws, is logged and rethrown.
                oFirmwareVersions = JsonConvert.DeserializeObject<FirmwareVersionEntry[]>(allVersionsJson);
            }
            catch (Exception ex)
            {
                _log.Error($"Failed to parse firmware versions JSON: {ex.Message}");
                throw;
            }

            if (oFirmwareVersions == null || oFirmwareVersions.Length == 0)
            {
                _log.Debug("allVersionsJson array is empty");
                return null;
            }

            // This check comes after parsing, so malformed JSON still throws even when the current
            // version is unknown.
            if (string.IsNullOrWhiteSpace(firmwareVersion))
            {
                _log.Warning("Current firmware version is null or whitespace");
                return null;
            }

            // Parse and validate the current firmware version
            Version currentVersion;
            try
            {
                // Version.TryParse needs two to four numeric parts, so values like "7" or
                // "1.2.3-rc1" fail here and the method returns null.
                currentVersion = ParseVersionOrThrow(firmwareVersion, "current firmware version");
            }
            catch (Exception ex)
            {
                _log.Error($"Failed to parse current firmware version '{firmwareVersion}': {ex.Message}");
                return null;
            }

            // Precompute normalized hardware id to avoid repeated string manipulation
            string hwVersionNormalized = NormalizeHardwareVersion(hwVersion ?? string.Empty);

            // Each entry has its own try, so one malformed entry is logged and skipped while the
            // rest are still considered.
            foreach (var fw in oFirmwareVersions)
            {
                try
                {
                    if (fw == null)
                    {
                        _log.Debug("Skipping null firmware entry.");
                        continue;
                    }
                    if (String.IsNullOrWhiteSpace(fw.MinVersion)
                        || String.IsNullOrWhiteSpace(fw.MaxVersion)
                        || String.IsNullOrWhiteSpace(fw.ToVersion))
                    {
                        _log.Debug(
                            $"Skipping firmware entry due to missing required version metadata (toVersion='{fw.ToVersion ?? "<null>"}'," +
                            $" minVersion='{fw.MinVersion ?? "<null>"}', maxVersion='{fw.MaxVersion ?? "<null>"}').");
                        continue;
                    }

                    // The range is inclusive at both ends. System.Version treats missing parts as
                    // -1, so "1.2" sorts below "1.2.0", and a current version of 1.2 falls outside
                    // a range starting at 1.2.0.
                    var from = ParseVersionOrThrow(fw.MinVersion, nameof(fw.MinVersion));
                    var to = ParseVersionOrThrow(fw.MaxVersion, nameof(fw.MaxVersion));

                    // Version applicability check: current version must be in range [MinVersion, MaxVersion]
                    if (currentVersion < from || currentVersion > to)
                        continue;

                    // Check if current version is already at or above the promised upgrade version
                    var fwToVersion = ParseVersionOrThrow(fw.ToVersion, nameof(fw.ToVersion));
                    // Only strictly newer targets qualify.
                    if (currentVersion >= fwToVersion)
                    {
                        _log.Debug($"Skipping entry with toVersion='{fw.ToVersion}': Already on this version or above");
                        continue;
                    }

                    // Hardware version check: if both hardware ID and entry specify versions, they must match
                    if (!String.IsNullOrWhiteSpace(hwVersionNormalized)
                        && fw.HwVersions != null
                        && fw.HwVersions.Length > 0)
                    {
                        // Both sides are normalised, so an entry value "0xAB12 " matches a device
                        // value "ab12".
                        bool hwMatch = fw.HwVersions.Any(hw =>
                            String.Equals(
                                NormalizeHardwareVersion(hw),
                                hwVersionNormalized,
                                System.StringComparison.Ordinal));

                        if (!hwMatch)
                        {
                            _log.Debug($"Skipping entry {fw.ToVersion}: No hardware version match");
                            continue;
                        }
                    }

                    // Persistence check: minimum required persistence size
                    // If persistenceSizeBytes == -1, don't do it. Maybe API provides a backup.
                    if (persistenceSizeBytes > 0 && persistenceSizeBytes < fw.MinPersistenceSize)
                    {
                        _log.Debug(
                            $"Skipping entry {fw.ToVersion}: Insufficient persistence size (required: {fw.MinPersistenceSize}," +
                            $" available: {persistenceSizeBytes})");
                        continue;
                    }

                    // Keep the entry with the highest target version found so far
                    if (highestVersion == null || fwToVersion > highestVersion)
                    {
                        // The comparison is strict, so among entries with the same target version
                        // the first in the array is kept.
                        mostRecentApplicable = fw;
                        highestVersion = fwToVersion;
                    }
                }

                catch (Exception ex)
                {
                    _log.Warning(
                        $"Error processing firmware version entry (toVersion='{fw?.ToVersion ?? "<null>"}', " +
                        $"minVersion='{fw?.MinVersion ?? "<null>"}', maxVersion='{fw?.MaxVersion ?? "<null>"}', " +
                        $"minPersistenceSize='{fw?.MinPersistenceSize}', hwVersions='{FormatHwVersionsForLogging(fw)}'): {ex.Message}");
                }
            }

            return mostRecentApplicable;
        }

        /// <summary>
        /// Parses a version string and throws if it is invalid, providing clearer diagnostics than TryParse alone.
        /// </summary>
        /// <param name="versionValue">The version string to parse.</param>
        /// <param name="fieldName">The name of the field being parsed, for error messages.</param>
        /// <returns>The parsed <see cref="Version"/> instance.</returns>
        /// <exception cref="FormatException">Thrown if the version string is null or invalid.</exception>
        private static Version ParseVersionOrThrow(string versionValue, string fieldName)
        {
            // TryParse returns false for null, so a null value also ends in FormatException.
            if (Version.TryParse(versionValue, out var parsed))
            {
                return parsed;
            }

            throw new FormatException($"Value '{versionValue}' for '{fieldName}' is not a valid version string.");
        }

        /// <summary>
        /// Normalizes a hardware version string so that comparisons are robust against:
        /// - Leading/trailing whitespace
        /// - Optional "0x" prefix
        /// - Case differences
        /// </summary>
        private static string NormalizeHardwareVersion(string hwVersion)
        {
            if (string.IsNullOrWhiteSpace(hwVersion))
                return string.Empty;

            // Trim whitespace
            hwVersion = hwVersion.Trim();

            // Remove optional 0x / 0X prefix if present
            if (hwVersion.StartsWith("0x", System.StringComparison.OrdinalIgnoreCase))
            {
                hwVersion = hwVersion.Substring(2);
            }

            // Normalize case for robust comparison
            return hwVersion.ToLowerInvariant();
        }

        /// <summary>
        /// Formats the hardware version list for logging, handling null, empty,
        /// single-value, and multi-value cases in a consistent format.
        /// </summary>
        private static string FormatHwVersionsForLogging(FirmwareVersionEntry entry)
        {
            if (entry?.HwVersions == null || entry.HwVersions.Length == 0)
            {
                // "<any>" mirrors the filter rule: an entry without hardware versions matches any
                // hardware.
                return "<any>";
            }

            // Represent both single and multiple versions as a simple comma-separated list
            return string.Join(", ", entry.HwVersions);
        }
    }
}
