using Newtonsoft.Json;

namespace DalroTo.BriteLio.Transport.Models.Ezeep
{
    /// <summary>
    /// Connector data with snake_case JSON names set by JsonProperty. It is the base of
    /// EzeepConfig. When Newtonsoft deserializes JSON that lacks a server key, the initializer
    /// default stays in place. Setting a server to null must be done explicitly.
    /// </summary>
    public class EzeepConnectorViewModel : ModelBase
    {
        /// <summary>
        /// Access token.
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
        
        /// <summary>
        /// Pairing code. The EzeepConnector can be assigned to an ezeep system using the pairing code.
        /// </summary>
        [JsonProperty("pairing_code")]
        public string PairingCode { get; set; }

        /// <summary>
        /// Organization id
        /// </summary>
        [JsonProperty("organization_id")]
        public string OrganizationId { get; set; }

        /// <summary>
        /// Connector id
        /// </summary>
        [JsonProperty("connector_id")]
        public string ConnectorId { get; set; }

        /// <summary>
        /// TPUID
        /// </summary>
        [JsonProperty("tpuid")]
        public string Tpuid { get; set; }

        /// <summary>
        /// Auth url
        /// </summary>
        [JsonProperty("auth_url")]
        public string AuthUrl { get; set; }

        /// <summary>
        /// Auth server
        /// </summary>
        [JsonProperty("auth_server")]
        public string AuthServer { get; set; } = "account.cloudprint.example";

        /// <summary>
        /// Printing server
        /// </summary>
        [JsonProperty("printing_server")]
        public string PrintingServer { get; set; } = "print.cloudprint.example";

        /// <summary>
        /// Connection server
        /// </summary>
        [JsonProperty("conn_server")]
        public string ConnServer { get; set; } = "api.cloudprint.example";
    }
}
