using System.ComponentModel.DataAnnotations;

using BriteLio.Transport.Models;
using BriteLio.Transport.Translation;

namespace BriteLio.Transport.Models.SNMP.V1
{
    /// <summary>
    /// Klasse, um SNMP V1 Konfiguration darzustellen
    /// </summary>
    public class SnmpV1Config : ModelBase
    {
        /// <summary>
        /// SNMP Community
        /// </summary>
        [StringLength(32, ErrorMessage = "SNMP_COMMUNITY_LENGTH_ERROR")]
        public string Community { get; set; } = "public";

        /// <summary>
        /// Schreibrechte
        /// </summary>
        public bool WriteRight { get; set; }
    }
}
