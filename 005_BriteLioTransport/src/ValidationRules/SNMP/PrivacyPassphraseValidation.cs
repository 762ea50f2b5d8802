/*
 * Checks an SNMP privacy passphrase against two sibling properties named in the constructor: a
 * username and a privacy setting. Both are read by reflection from the object being validated, and
 * a name missing from its type yields an Unknown property failure. The length and pattern checks
 * apply only when the username is non-blank and the privacy value is not Privacy.NONE; otherwise
 * any passphrase passes.
 */
using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Models.SNMP.V3;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace BriteLio.Transport.ValidationRules.SNMP
{
    public class PrivacyPassphraseValidation : ExtRegularExpressionAttribute
    {
        private const string PasswordWSpacesPattern = @"^[^""]+$";
        private readonly string _privacy;
        private readonly string _username;

        public PrivacyPassphraseValidation(string privacy, string username) : base(PasswordWSpacesPattern)
        {
            ErrorMessage = "SNMP_ERROR_PASSWORD_INVALID_CHARACTERS";
            _privacy = privacy;
            _username = username;
        }


        /// <summary>
        /// Once the username is filled in and a privacy protocol is chosen, the passphrase is validated depending on its length.
        /// </summary>

        protected override ValidationResult IsValid(object? passphrase, ValidationContext validationContext)
        {
            var privacy = validationContext.ObjectType.GetProperty(_privacy);

            if (privacy == null)
            {
                return new ValidationResult($"Unknown property: {_privacy}.");
            }

            var username = validationContext.ObjectType.GetProperty(_username);

            if (username == null)
            {
                return new ValidationResult($"Unknown property: {_username}.");
            }

            var p = privacy.GetValue(validationContext.ObjectInstance);
            var u = username.GetValue(validationContext.ObjectInstance);
            string? rPassphrase;
            if (passphrase != null)
                rPassphrase = passphrase.ToString();
            else
                rPassphrase = null;
            // The property named by the privacy argument must hold a Privacy value for this cast
            // to work.
            Privacy pp = (Privacy)p;


            if (!string.IsNullOrWhiteSpace(u?.ToString()) && !pp.Equals(Privacy.NONE))
            {
                static bool IsInRange(int length, int bottom, int top) => (length >= bottom) && (length <= top);

                // Both bounds are inclusive: a 7-character passphrase fails, while passphrases of
                // 8 and 32 characters both go on to the pattern check.
                if (string.IsNullOrEmpty(rPassphrase) || !IsInRange(rPassphrase.Length, 8, 32))
                {
                    return new ValidationResult("SNMP_PASSWORD_LENGTH_ERROR");
                }

                else
                {
                    // For example, a 10-character passphrase containing a double quote passes the
                    // length test but fails the pattern ^[^"]+$.
                    return base.IsValid(passphrase, validationContext);
                }
            }

            return ValidationResult.Success;
        }
    }
}
