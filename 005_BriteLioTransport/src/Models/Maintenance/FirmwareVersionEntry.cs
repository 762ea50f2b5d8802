using System.Collections.Generic;
using Newtonsoft.Json;
using BriteLio.Common;
using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.Maintenance
{
    /// <summary>
    /// Firmware version entry
    /// </summary>
    public class FirmwareVersionEntry : ModelBase
    {
        /// <summary />
        public string[] HwVersions { get; set; } = new string[0];

        /// <summary />
        public string MinVersion { get; set; }

        /// <summary />
        public string MaxVersion { get; set; }

        /// <summary />
        public string ToVersion { get; set; }

        /// <summary />
        public long MinPersistenceSize { get; set; }

        /// <summary />
        public string DownloadUrl { get; set; }

        /// <summary />
        [JsonExtensionData]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
