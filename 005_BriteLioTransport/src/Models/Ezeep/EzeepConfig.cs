using Newtonsoft.Json;
using BriteLio.Common.Attribute.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Transport.Models.Ezeep
{
    /// <summary>
    /// Declares responses to the HTTP Methods we are sending, plus the request for polling the access token
    /// </summary>
    public class EzeepConnectorViewModel : ModelBase
    {
        /// <summary />
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        /// <summary />
        /// <remarks>"return_code" - you'd think this is the one parsed from URL. But information from ezeep_cli.json works when given to pollToken</remarks>
        [JsonProperty("pairing_code")]
        public string PairingCode { get; set; }

        /// <summary />
        [JsonProperty("organization_id")]
        public string OrganizationId { get; set; }

        /// <summary />
        [JsonProperty("connector_id")]
        public string ConnectorId { get; set; }

        /// <summary />
        [JsonProperty("tpuid")]
        public string Tpuid { get; set; }

        /// <summary />
        [JsonProperty("auth_url")]
        public string AuthUrl { get; set; }

        /// <summary />
        /// <example>account.ezeep.com</example>
        /// <remarks>Seen from cloudprintauth2.json but not known by stratos</remarks>
        [JsonProperty("auth_server")]
        public string AuthServer { get; set; } = "account.ezeep.com";

        /// <summary />
        [JsonProperty("printing_server")]
        public string PrintingServer { get; set; } = "ezprint.ezeep.com";

        /// <summary />
        [JsonProperty("conn_server")]
        public string ConnServer { get; set; } = "api2.ezeep.com";
    }

    public class EzeepConfig : EzeepConnectorViewModel
    {
        /// <summary />
        [JsonProperty("scope")]
        public string Scope { get; set; }

        /// <summary />
        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary />
        [JsonProperty("client_id")]
        public string ClientId { get; set; } = "YOUR_EZEEP_CLIENT_ID";
 
        /// <summary />
        [JsonProperty("con_readable_name")]
        public string ConReadableName { get; set; }

        /// <summary />
        [JsonProperty("ezeep_token_path")]
        public string EzeepTokenPath { get; set; }

        /// <summary />
        [JsonProperty("ezeep_conf")]
        public string EzeepConf { get; set; }
        
        /// <summary />
        [JsonProperty("path_printer")]
        public string PathPrinter { get; set; }

        /// <summary />
        [JsonProperty("path_network")]
        public string PathNetwork { get; set; }

        /// <summary />
        [JsonProperty("path_mac")]
        public string PathMac { get; set; }
    }
    
    /// <summary>
    /// List of know method names, at least for ezeep
    /// </summary>
    public static class EzeepMethods
    {
        /// <summary />
        public static string PollToken => "poll_token";

        /// <summary />
        public static string GetLink => "get_link";

        /// <summary />
        public static string Publish => nameof(Publish).ToLower();

        /// <summary />
        public static string PublishPrinters => "publish_printers";

        /// <summary />
        public static string SignOut => "sign_out";

        /// <summary />
        public static string Delete => nameof(Delete).ToLower();

        /// <summary />
        public static string Offline => nameof(Offline).ToLower();

        /// <summary />
        public static string Online => nameof(Online).ToLower();
    }
}
