using System.Collections.Generic;

using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.Time
{
    /// <summary>
    /// Klasse zum konfigurieren für NTP Server
    /// </summary>
    public class TimeNtpConfig : ModelBase, System.ComponentModel.DataAnnotations.IValidatableObject
    {
        /// <summary>
        /// der Primäre NTP Server
        /// </summary>
        [HostName(Types = new[]
        {
            System.UriHostNameType.Dns,
            System.UriHostNameType.IPv4,
            System.UriHostNameType.IPv6
        }, AllowNullOrWhitespace = true)]
        public string Server { get; set; }

        /// <summary>
        /// Eine Liste mit NTP Servern 
        /// </summary>
        public string[] Servers { get; set; }

        /// <summary>
        /// Der minimale Prüfintervall Wert
        /// </summary>
        [System.ComponentModel.DataAnnotations.Range(3, 17, ErrorMessage = "ERRPR_TIME_MINPOLL_INVALID")]
        public int? MinPoll { get; set; }

        /// <summary>
        /// Der maximale Prüfintervall Wert
        /// </summary>
        [System.ComponentModel.DataAnnotations.Range(3, 17, ErrorMessage = "ERRPR_TIME_MAXPOLL_INVALID")]
        public int? MaxPoll { get; set; }

        /// <summary>
        /// Validiert die Eingaben
        /// </summary>
        /// <param name="validationContext">Kontext</param>
        /// <returns></returns>
        public new IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> Validate(System.ComponentModel.DataAnnotations.ValidationContext validationContext)
        {
            // Hides the base method. Because this class lists IValidatableObject again, interface
            // calls reach this method, but calls through a ModelBase reference do not. The 3..17
            // bounds come from the attributes. Here MinPoll = MaxPoll passes, and the check is
            // skipped unless both values are set.
            if (MinPoll.HasValue
                && MaxPoll.HasValue
                && MinPoll.Value > MaxPoll.Value)
            {
                // Naming both members attaches the error to both fields.
                yield return new System.ComponentModel.DataAnnotations.ValidationResult("ERROR_TIME_MINPOLL_GREATER_MAXPOLL", new[] { "MinPoll", "MaxPoll" });
            }
        }
    }
}
