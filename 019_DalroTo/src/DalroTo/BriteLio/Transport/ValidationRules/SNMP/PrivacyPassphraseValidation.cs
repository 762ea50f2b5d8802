/*
 * Validates a privacy passphrase against two sibling properties named in the constructor. When the
 * username is non-blank and the privacy setting is anything but Privacy.NONE, the passphrase must
 * be 8 to 32 characters long; otherwise any value passes. Both properties are looked up by
 * reflection on the validated object's type before any value is read.
 */
using System;
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Transport.Models.SNMP;
using DalroTo.BriteLio.Transport.Models;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.ValidationRules.SNMP
{
    class PrivacyPassphraseValidation : ValidationAttribute
    {
        private readonly string _privacy;
        private readonly string _username;
        public PrivacyPassphraseValidation(string privacy, string username)
        {
            _privacy = privacy;
            _username = username;
        }

        protected override ValidationResult IsValid(object passphrase, ValidationContext validationContext)
        {
            var privacy = validationContext.ObjectType.GetProperty(_privacy);
            if (privacy == null)
            {
                return new ValidationResult(string.Format("Unknown property: {0}.", _privacy));
            }

            var username = validationContext.ObjectType.GetProperty(_username);
            if (username == null)
            {
                return new ValidationResult(string.Format("Unknown property: {0}.", _username));
            }

            var privacyValue = privacy.GetValue(validationContext.ObjectInstance, null);
            var usernameValue = username.GetValue(validationContext.ObjectInstance, null);

            string privatePass = passphrase?.ToString();
            // The unboxing cast requires the privacy property to hold a Privacy value. It runs
            // before the username check, so it applies on every call.
            var privacyVal = (Privacy)privacyValue;

            /*There must be a password when (Username != null) and (Privacy != NONE)*/
            if (!string.IsNullOrWhiteSpace(usernameValue?.ToString()))
            {
                if (!privacyVal.Equals(Privacy.NONE))
                {
                    // For example, username "ops" with a non-NONE setting and a 40-character
                    // passphrase fails here, while the same passphrase with Privacy.NONE passes.
                    if (string.IsNullOrEmpty(privatePass) || privatePass.Length < 8 || privatePass.Length > 32)
                    {
                        return new ValidationResult(ErrorMessage = TranslationKey.SNMP_PASSWORD_LENGTH_ERROR.ToString());
                    }
                }
            }
            return null;
        }
    }
}
