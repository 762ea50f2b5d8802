/*
 * Holds one SNMP user entry: name, write permission, authentication type and passphrase, and
 * privacy type and passphrase, with data-annotation rules on the name and both passphrases.
 */
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Transport.ValidationRules.SNMP;

namespace DalroTo.BriteLio.Transport.Models.SNMP
{
    public class AuthorizationConfig : ModelBase
    {
        /// <summary>
        /// Usernames longer than 32 characters fail with the given message key.
        /// </summary>
        [StringLength(32, ErrorMessage = "AUTHORIZATION_CONFIG_USERNAME_ERROR")]
        public string Username { get; set; }

        public bool WriteRight { get; set; }

        public AuthenticationType AuthenticationType { get; set; }

        /// <summary>
        /// The passphrase attributes get sibling property names through nameof, so renaming
        /// Username or PrivacyType keeps these references in step.
        /// </summary>
        [DalroTo.BriteLio.Transport.ValidationRules.SNMP.AuthorizationConfig.AuthPassphraseValidation(nameof(Username))]
        public string AuthenticationPassphrase { get; set; }

        public Privacy PrivacyType { get; set; }

        [PrivacyPassphraseValidation(nameof(PrivacyType), nameof(Username))]
        public string EncryptionPassphrase { get; set; }

        /// <summary>
        /// Defaults use empty strings rather than null, MD5 authentication, no privacy and
        /// read-only access.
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

        public AuthorizationConfig(string username, bool writeRight, string authenticationPassphrase, string encryptionPassphrase, AuthenticationType authType, Privacy privacyType)
        {
            Username = username;
            WriteRight = writeRight;
            AuthenticationPassphrase = authenticationPassphrase;
            EncryptionPassphrase = encryptionPassphrase;
            AuthenticationType = authType;
            PrivacyType = privacyType;
        }
    }
}
