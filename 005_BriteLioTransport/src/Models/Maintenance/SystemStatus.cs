using BriteLio.Transport.Models.Network;

namespace BriteLio.Transport.Models.Maintenance
{
    /// <summary />
    public class SystemStatus : ModelBase
    {
        /// <summary />
        public bool IsRestarting { get; set; } = false;

        /// <summary />
        public bool IsEzeep { get; set; } = false;

        /// <summary />
        public bool IsFennovio { get; set; } = false;

        /// <summary />
        public string Firmware { get; set; }

        /// <summary />
        public string Frontend { get; set; }

        /// <summary />
        public string ThnuClnt { get; set; }

        /// <summary />
        public string PersonalPrinting { get; set; }

        /// <summary />
        public string StratodeskClient { get; set; }

        /// <summary />
        public string EzeepClient { get; set; }

        /// <summary />
        public string EzHubGwClient { get; set; }
    }
}
