/*
 * Requires the validated value to be 8 to 32 characters whenever a named property has non-blank
 * text. It has no character pattern.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace BriteLio.Transport.ValidationRules.SNMP
{
    internal class ValidateSnmpVersion : ValidationAttribute
    {
        private readonly string _propertyName;

        public ValidateSnmpVersion(string propertyName)
        {
            _propertyName = propertyName;
        }

        /// <summary>
        /// The value's text form is used, so null or empty fails the length check just as a
        /// 40-character string does.
        /// </summary>
        protected override ValidationResult IsValid(object passphrase, ValidationContext validationContext)
        {
            // Reads the property named by _propertyName on the validated type. If none
            // exists, the check fails.
            var ipversionProperty = validationContext.ObjectType.GetProperty(_propertyName);
            if (ipversionProperty == null)
            {
                return new ValidationResult($"Unknown property: {_propertyName}.");
            }

            var versionValue = ipversionProperty.GetValue(validationContext.ObjectInstance, null)?.ToString();
            var passphraseString = passphrase?.ToString();
            // Blank or null text in the named property skips every check.
            if (!string.IsNullOrWhiteSpace(versionValue))
            {
                if (string.IsNullOrEmpty(passphraseString) || passphraseString.Length < 8 || passphraseString.Length > 32)
                {
                    // The assignment also stores the message in this attribute's ErrorMessage, so
                    // it persists on the instance after this call.
                    return new ValidationResult(ErrorMessage = "SNMP_PASSWORD_LENGTH_ERROR");
                }
            }

            // Null is the success result, returned both when the length fits and when no check
            // applies.
            return null;
        }
    }
}
