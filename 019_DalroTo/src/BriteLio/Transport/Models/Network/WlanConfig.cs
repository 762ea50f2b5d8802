using System;
using System.Net.NetworkInformation;
using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.Network
{
    public class WlanConfig : ModelBase
    {
        [System.ComponentModel.DataAnnotations.MaxLength(32, ErrorMessage = "ERROR_SSID_MAX_LENGTH")]
        public string SSID { get; set; } // SSID could contain UTF-8 characters not ASCII compatible. The validation may add some false negatives. Raw ([MaxLength(32)]) string count is not possible.

        [BSSID(AllowNullOrWhitespace = true)]
        public string BSSID { get; set; }

        public string Password { get; set; }

        public byte[] PasswordEncrypted { get; set; }

        public WlanSecurity Security { get; set; }

        public bool IsHiddenNetwork { get; set; }

        public bool RadioEnabled { get; set; } = true; // true by default

        public bool ApEnabled { get; set; } = true; // true by default

        /// <summary>
        /// The configuration was changed in front end. This is only for authentication states
        /// after the first change, like possible from PrintClick wizard
        /// </summary>
        public bool SSIDorPasswordChangedInFrontend { get; set; }

        /// <summary> The configuration was changed in front end to connect with an unreachable SSID.</summary>
        public bool IsManualConnect { get; set; }
    }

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
    /// Maps <see cref="WlanSecurity"/> from ConfigureCommand. The mapping is undocumented.
    /// If no mapping will be done, the command will fail, when the Hub is connected to the
    /// Wlan.
    /// </summary>
    static class WlanSecurityConverter
    {
        /// <summary>
        /// Trims the input, then matches exactly and case-sensitively. Null, whitespace or "WEP"
        /// map to None.
        /// </summary>
        public static WlanSecurity Convert(string text, Common.Logging.ILogHandler log = null)
        {
            text = text?.Trim();

            if (string.IsNullOrWhiteSpace(text) || text.Equals("WEP"))
            {
                return WlanSecurity.None;
            }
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

            // Every text not matched above is logged, including the three mapped below. Nothing is
            // logged when log is null.
            log?.Warning("Could not map wlan security - " + text);

            // This is a substring match, so any text containing "WEP 802.1X" maps here.
            if (text.Contains("WEP 802.1X"))
            {
                return WlanSecurity.Ieee8021X;
            }
            // "WPA3 802.1X" does not equal "WPA3", so it reaches the next check.
            if (text.Equals("WPA3"))
            {
                return WlanSecurity.Sae;
            }
            if (text.Equals("WPA3 802.1X"))
            {
                return WlanSecurity.WpaEapSuiteB192;
            }

            // Any other unknown text falls back to WpaPsk.
            return WlanSecurity.WpaPsk;
        }
    }
}
