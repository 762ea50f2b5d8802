using BriteLio.Common.Attribute.Validation;

using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;

namespace BriteLio.Transport.Models.Time
{
    /// <summary>
    /// Datenstruktur für Datum und Uhrzeit Einstellungen
    /// </summary>
    /// <updated>5.11.2018</updated>
    internal class TimeConfig : ModelBase
    {        
        /// <summary>
        /// Konfiguration für NTP
        /// </summary>
        [ExtRequired]
        [ValidateObject]
        public TimeNtpConfig Ntp { get; set; }
        /// <summary>
        /// Konfiguration für das Betriebssystem
        /// </summary>
        [ExtRequired]
        [ValidateObject]
        public TimeSysConfig Sys { get; set; }
    }
}
