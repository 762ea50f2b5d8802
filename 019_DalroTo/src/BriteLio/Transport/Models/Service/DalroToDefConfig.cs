using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.Service
{
    /// <summary>
    /// Transportklasse für den Dalroto Dienst
    /// </summary>
    public class DalroToDefConfig : ModelBase
    {        
        /// <summary>
        /// TCP Port
        /// </summary>
        [Port()]
        public ushort Port { get; set; } = 4000;

        /// <summary>
        /// Wenn aktiviert, werden Bandbreitenkonstrollen angewendet
        /// </summary>
        public bool EnableBandwidthControl { get; set; }

        /// <summary>
        /// Die maximale Bandbreite per Datentransfer in KBit
        /// </summary>
        [ValidateRangeIfActive("EnableBandwidthControl",1, 10000,"ERROR_BANDWIDTH_ACTIVATED_AND_TOO_LOW")]
        public uint BandwidthControl { get; set; } = 256;

        /// <summary>
        /// Zusätzlich den Benutzername einbinden
        /// </summary>
        public bool AdjustUsernameEnabled { get; set; }

        /// <summary>
        /// Benutzername zur zusätzlichen Einbindung
        /// </summary>
        [System.ComponentModel.DataAnnotations.StringLength(48, ErrorMessage = "ERROR_ADDITIONAL_USER_NAME_INVALID")]
        [AdjustUserName()]
        public string AdjustUsername { get; set; }

        /// <summary>
        /// Timeout für das schreiben in den Drucker Spooler.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Range(1, 35791394, ErrorMessage = "ERROR_WRITE_TIMEOUT_INVALID")]
        public int WriteTimeout { get; set; } = 1;
    }
}
