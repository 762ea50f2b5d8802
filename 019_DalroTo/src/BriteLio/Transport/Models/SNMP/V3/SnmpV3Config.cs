using System.ComponentModel.DataAnnotations;

using BriteLio.Transport.Models;
using BriteLio.Transport.ValidationRules.SNMP;

namespace BriteLio.Transport.Models.SNMP.V3
{
    /// <summary>
    /// SNNP V3 Konfigruation eines Druckers
    /// </summary>
    public class SnmpV3Config : ModelBase
    {
        /// <summary>
        /// Der benutzername für snmp V3
        /// </summary>
        [UsernameValidation()]
        public string Username { get; set; }

        /// <summary>
        /// Hat Schreibrecht (snmp v3)
        /// </summary>
        public bool WriteRight { get; set; }
        /// <summary>
        /// Der Authentifizierungstyp des snmp v3 Benutzers
        /// </summary>
        public AuthenticationType AuthenticationType { get; set; }

        /// <summary>
        /// Passphrase für den SNMP Benutzer
        /// </summary>
        [AuthPassphraseValidation(nameof(Username))]
        public string AuthenticationPassphrase { get; set; }

        /// <summary>
        /// Der Verschlüsselungstyp des SNMP V3 Benutzers
        /// </summary>
        public Privacy PrivacyType { get; set; }

        /// <summary>
        /// Passphrase für den Verschlüsselten SNMP Benutzer
        /// </summary>
        [PrivacyPassphraseValidation(nameof(PrivacyType),nameof(Username))]
        public string EncryptionPassphrase { get; set; }
    }
}
