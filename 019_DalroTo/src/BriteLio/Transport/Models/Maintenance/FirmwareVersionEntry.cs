/*
 * Describes one firmware update entry: hardware versions, a version range, a target version, a
 * minimum persistence size and a download URL.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BriteLio.Transport.Models.Maintenance
{
    public class FirmwareVersionEntry : ModelBase
    {
        public string[] HwVersions { get; set; } = new string[0];

        public string MinVersion { get; set; }

        public string MaxVersion { get; set; }

        public string ToVersion { get; set; }

        public long MinPersistenceSize { get; set; }

        public string DownloadUrl { get; set; }

        /// <summary>
        /// Newtonsoft puts JSON properties that match no member here and writes them back when
        /// serializing.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
