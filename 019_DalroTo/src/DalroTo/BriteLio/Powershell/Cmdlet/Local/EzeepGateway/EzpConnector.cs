/*
 * Holds one connector record as read from JSON by Newtonsoft, mapping snake_case property names
 * onto public fields. The connector cache also writes these records back to disk under the same
 * names.
 */
using System;
using Newtonsoft.Json;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Local.EzeepGateway
{
  public class EzpConnector
  {
    /// <summary>
    /// Session merging removes duplicate connectors by this Guid, so it serves as the record's
    /// identity.
    /// </summary>
    [JsonProperty("id")]
    public Guid Id;
    [JsonProperty("readable_name")]
    public string Name;
    [JsonProperty("description")]
    public string Description;
    [JsonProperty("type")]
    public string Type;
    [JsonProperty("tpuid")]
    public string TpUid;
    [JsonProperty("status")]
    public string Status;
    [JsonProperty("location")]
    public string Location;
    [JsonProperty("hostname")]
    public string Hostname;
    [JsonProperty("internal_ip")]
    public string InternalIp;
    [JsonProperty("external_ip")]
    public string ExternalIp;
    [JsonProperty("os_type")]
    public string OsType;
    [JsonProperty("sw_version")]
    public string SoftwareVersion;
    /// <summary>
    /// Timestamps are kept as the raw JSON strings and are never parsed here.
    /// </summary>
    [JsonProperty("last_seen_online")]
    public string LastSeenOnline;
    [JsonProperty("last_printer_update")]
    public string LastPrinterUpdate;
    [JsonProperty("organization_id")]
    public string OrganizationId;
    [JsonProperty("management_url")]
    public string ManagementUrl;
    [JsonProperty("serial_string")]
    public string Serial;
  }
}
