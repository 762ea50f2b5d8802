/*
 * Holds one SNMPv3 user entry: name, write right, authentication type and passphrase, privacy type
 * and encryption passphrase. Limits come from data annotations, and the passphrase attributes are
 * given the names of the properties they read alongside.
 */
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Transport.ValidationRules.SNMP;

namespace DalroTo.BriteLio.Transport.Models.SNMP
{
    public class AuthorizationConfig : ModelBase
    {
        /// <summary>
        /// At most 32 characters; StringLength lets a null value pass.
        /// </summary>
        [StringLength(32, ErrorMessage = "AUTHORIZATION_CONFIG_USERNAME_ERROR")]
        public string Username { get; set; }

        public bool WriteRight { get; set; }

        public AuthenticationType AuthenticationType { get; set; }

        [ValidationRules.SNMP.AuthorizationConfig.AuthPassphraseValidation(nameof(Username))]
        public string AuthenticationPassphrase { get; set; }

        public Privacy PrivacyType { get; set; }

        [PrivacyPassphraseValidation(nameof(PrivacyType), nameof(Username))]
        public string EncryptionPassphrase { get; set; }

        /// <summary>
        /// Starts with blank strings, no write right, MD5 and no privacy, so a new entry holds no
        /// null strings.
        /// </summary>
        public AuthorizationConfig()
        {
            Username = "";
            WriteRight = false;
            AuthenticationPassphrase = "";
            EncryptionPassphrase = "";
            AuthenticationType = AuthenticationType.MD5;
            PrivacyType = Privacy.NONE;
        }

        /// <summary>
        /// Copies the arguments as given; nulls are not replaced by blanks.
        /// </summary>
        public AuthorizationConfig(string username, bool writeRight, string authenticationPassphrase, string encryptionPassphrase, AuthenticationType authType, Privacy privacyType)
        {
            this.Username = username;
            this.WriteRight = writeRight;
            this.AuthenticationPassphrase = authenticationPassphrase;
            this.EncryptionPassphrase = encryptionPassphrase;
            this.AuthenticationType = authType;
            this.PrivacyType = privacyType;
        }
    }
}
