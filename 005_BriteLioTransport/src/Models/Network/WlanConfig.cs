using Newtonsoft.Json;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Common.Logging;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace BriteLio.Transport.Models.Network
{
    /// <summary>
    /// This is a full change of the WiFi settings.
    /// </summary>
    /// <remarks>
    /// <para>
    /// When empty response -> ".../backend/getconf/wlan" gives us
    /// Network: Name + Attributes + ...
    /// </para>
    /// <para>
    /// When not selecting a network -> ".../api/backend/getinfo/network") gives us
    /// "WLAN": "found_network": "BSSID1"
    /// </para>
    /// <para>
    /// When selecting a network, it is sent on submit as 'name' and 'bssid'
    /// </para>
    /// <para>
    /// When actually forcing it in .../wlan/setup, it is sent as 'ssid' and 'bssid
    /// </para>
    /// Summary: Because BSSID is NOT required.
    /// </remarks>
    public class WlanConfig : ModelBase
    {
        /// <summary />
        [MaxLength(32, ErrorMessage = "ERROR_SSID_MAX_LENGTH")]
        public string SSID { get; set; }

        /// <summary />
        [BSSID(AllowNullOrWhitespace = true)]
        public string BSSID { get; set; }

        /// <summary />
        public string Password { get; set; }

        /// <summary />
        public byte[] PasswordEncrypted { get; set; }

        /// <summary />
        public WlanSecurity Security { get; set; }

        /// <summary />
        public bool IsHiddenNetwork { get; set; }

        /// <summary />
        public bool RadioEnabled { get; set; } = true;

        /// <summary />
        public bool ApEnabled { get; set; } = true;

        /// <summary />
        public bool SSIDorPasswordChangedInFrontend { get; set; }

        /// <summary />
        public bool IsManualConnect { get; set; }
    }

    /// <summary>
    /// A scan result, not a ModelBase. It has no validation attributes.
    /// </summary>
    public class WlanNetwork
    {
        public string SSID { get; set; }
        public string BSSID { get; set; }
        public int SignalPercent { get; set; }
        public string Frequency { get; set; }
        public int Channel { get; set; }
        public string Rate { get; set; }
        public WlanSecurity Security { get; set; }
        public bool Connected { get; set; }
    }

    /// <summary>
    /// Convert from ngwebui to C# enum
    /// </summary>
    public static class WlanSecurityConverter
    {
        /// <summary>
        /// Maps the security text of a network to <see cref="WlanSecurity"/>
        /// </summary>
        public static WlanSecurity Convert(string text, ILogHandler log = null)
        {
            // Trimming first lets padded labels such as " WPA2 " match the exact comparisons
            // below. The null-conditional operator keeps a null input from throwing.
            text = text?.Trim();

            if (string.IsNullOrWhiteSpace(text))
            {
                return WlanSecurity.None;
            }

            // All comparisons are exact and case-sensitive, so "wpa2" does not match and falls
            // through to the fallback.
            if (text.Equals("WEP"))
            {
                return WlanSecurity.None;
            }
            // Mixed labels, including "WPA2 WPA3", are treated as pre-shared key networks.
            if (text.Equals("WPA1 WPA2") || text.Equals("WPA2 WPA3") || text.Equals("WPA1") || text.Equals("WPA2"))
            {
                return WlanSecurity.WpaPsk;
            }
            if (text.Equals("WPA2 802.1X"))
            {
                return WlanSecurity.WpaEap;
            }
            if (text.Equals("OWE-TM") || text.Equals("OWE"))
            {
                return WlanSecurity.Owe;
            }

            // The warning is logged for every label not matched above, even when one of the checks
            // below still maps it.
            log?.Warning("Could not map wlan security - " + text);

            // This is a substring test rather than an exact match, so any label containing "WEP
            // 802.1X" maps here.
            if (text.Contains("WEP 802.1X"))
            {
                return WlanSecurity.Ieee8021X;
            }
            if (text.Equals("WPA3"))
            {
                return WlanSecurity.Sae;
            }
            if (text.Equals("WPA3 802.1X"))
            {
                return WlanSecurity.WpaEapSuiteB192;
            }

            // Any other unrecognised label defaults to WpaPsk, not None.
            return WlanSecurity.WpaPsk;
        }
    }
}
