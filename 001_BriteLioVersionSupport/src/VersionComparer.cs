/*
 * Orders two version strings, or the version text taken from backup and status objects, by parsing
 * each into System.Version and returning the sign of new against old.
 */
using System;
using BriteLio.Transport.Models.Maintenance;

namespace BriteLio.VersionSupport
{
    public static class VersionComparer
    {
        public static int Compare(ConfigurationBackup newData, ConfigurationBackup oldData) =>
            Compare(newData?.Maintenance, oldData?.Maintenance);

        public static int Compare(SystemStatus newData, SystemStatus oldData) =>
            Compare(newData?.Firmware, oldData?.Firmware);

        public static int Compare(string newVersion, string oldVersion)
        {
            var oldVersion2 = TryParseVersion(oldVersion);
            var newVersion2 = TryParseVersion(newVersion);
            // A positive result means the new version is higher. For example, "2.1" against
            // "2.0.5" ties on 2, then 1 > 0 gives a positive result.
            return newVersion2.CompareTo(oldVersion2);
        }

        public static Version TryParseVersion(string versionstring)
        {
            try
            {
                return new Version(versionstring);
            }
            catch (Exception)
            {
                // Null or malformed input lands here, so any two unreadable strings compare equal.
                return new Version("1.0.51.1");
            }
        }

    }


}
