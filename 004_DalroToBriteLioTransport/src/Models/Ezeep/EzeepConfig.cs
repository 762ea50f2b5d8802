using Newtonsoft.Json;

namespace DalroTo.BriteLio.Transport.Models.Ezeep
{
    /// <summary>
    /// EzeepConfig class.
    /// </summary>
    public class EzeepConfig : EzeepConnectorViewModel
    {
        /// <summary>
        /// Scope
        /// </summary>
        [JsonProperty("scope")]
        public string Scope { get; set; }

        /// <summary>
        /// Refresh token
        /// </summary>
        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// ConReadableName
        /// </summary>
        [JsonProperty("con_readable_name")]
        public string ConReadableName { get; set; }

        /// <summary>
        /// Ezeep token path
        /// </summary>
        [JsonProperty("ezeep_token_path")]
        public string EzeepTokenPath { get; set; }

        /// <summary>
        /// Ezeep conf
        /// </summary>
        [JsonProperty("ezeep_conf")]
        public string EzeepConf { get; set; }

        /// <summary>
        /// Path to printer
        /// </summary>
        [JsonProperty("path_printer")]
        public string PathPrinter { get; set; }

        /// <summary>
        /// Path to network
        /// </summary>
        [JsonProperty("path_network")]
        public string PathNetwork { get; set; }

        /// <summary>
        /// Path to mac
        /// </summary>
        [JsonProperty("path_mac")]
        public string PathMac { get; set; }

        /// <summary>
        /// Id of client
        /// </summary>
        [JsonProperty("client_id")]
        public string ClientId { get; set; } = "YOUR_CLIENT_ID";
    }
}
