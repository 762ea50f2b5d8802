using BriteLio.Transport.Models.Maintenance;
using System;


namespace BriteLio.Config.VersionSupport
{
    /// <summary>
    /// Compares firmware versions.
    /// </summary>
    public static class VersionComparer
    {
        /// <summary>
        /// Compares the specified new data.
        /// </summary>
        /// <param name="newData">The new data.</param>
        /// <param name="oldData">The old data.</param>
        /// <returns></returns>
        public static int Compare(ConfigurationBackup newData,
            ConfigurationBackup oldData)
        {
            // A null backup or a null Maintenance becomes null here and falls through to the
            // default version below.
            return Compare(newData?.Maintenance, oldData?.Maintenance);
        }

        /// <summary>
        /// Compares the specified new data.
        /// </summary>
        /// <param name="newData">The new data.</param>
        /// <param name="oldData">The old data.</param>
        /// <returns></returns>
        public static int Compare(SystemStatus newData,
            SystemStatus oldData)
        {
            // A null status or a null Frontend becomes null and is treated like an empty version.
            return Compare(newData?.Frontend, oldData?.Frontend);
        }


        /// <summary>
        /// Compares two firmware versions separated by dots e.g. '1.0.23.5'
        /// </summary>
        /// <param name="version1">The version1.</param>
        /// <param name="version2">The version2.</param>
        /// <returns></returns>
        public static int Compare(string version1, string version2)
        {
            //workaround for empty values, if no version is supported, 1.0.51.1 will be compatible with every firmware
            var v1 = new Version(string.IsNullOrWhiteSpace(version1) ? "1.0.51.1" : version1);
            // Text that Version cannot parse, such as a single part, more than four parts or
            // non-numeric parts, throws instead of falling back to the default.
            var v2 = new Version(string.IsNullOrWhiteSpace(version2) ? "1.0.51.1" : version2);
            return v1.CompareTo(v2);
        }

    }

}
