/*
 * Checks an EAP settings model for the fields its chosen method needs. When the config is
 * inactive, or SelectedType is null or is none of MD5, TLS, TTLS and PEAP, Validate defers to the
 * base model. Otherwise it returns only the matching helper results, and the base checks are not
 * run. The helpers are iterators, so nothing is checked until the caller enumerates the result;
 * TTLS and PEAP concatenate two helper sequences.
 */
using System.Collections.Generic;
using System.Linq;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.ValidationRules.EAP;
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.Models.EAP
{
    public class EapConfig : ModelBase
    {
        public bool IsActive { get; set; }

        [ValidateByRule(typeof(IsValidEapType))]
        public EAPTypes? SelectedType { get; set; }
        public EAPInnerAuthOption? SelectedInnerAuthOption { get; set; }
        public EAPAuthOption? SelectedAuthOption { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string RootCertThumbprint { get; set; }
        public string ClientCertThumbprint { get; set; }
        public string AnnonymusUsername { get; set; }

        /// <summary>
        /// Example: with IsActive true, SelectedType PEAP and a blank RootCertThumbprint, the
        /// result holds whatever the username and password check gives, then one
        /// ERROR_EAP_ROOT_CERT error.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (!IsActive)
            {
                return base.Validate(validationContext);
            }

            // Because the comparison is done as int?, a null SelectedType never equals any case
            // and falls through to base validation.
            if ((int)EAPTypes.MD5 == (int?)SelectedType)
            {
                return ValidateUsernameAndPassword();
            }

            if ((int)EAPTypes.TLS == (int?)SelectedType)
            {
                return ValidateRootClientCert();
            }

            if ((int)EAPTypes.TTLS == (int?)SelectedType)
            {
                return ValidateUsernameAndPassword().Concat(ValidateRootClientCert());
            }

            if ((int)EAPTypes.PEAP == (int?)SelectedType)
            {
                return ValidateUsernameAndPassword().Concat(ValidateRootCert());
            }

            return base.Validate(validationContext);
        }

        private IEnumerable<ValidationResult> ValidateUsernameAndPassword()
        {
            // Whitespace-only text counts as missing, just like null or empty text.
            if (string.IsNullOrWhiteSpace(Username))
            {
                yield return CreateValidationError(TranslationKey.ERROR_EAP_USERNAME_INVALID);
            }

            if (string.IsNullOrWhiteSpace(Password))
            {
                yield return CreateValidationError(TranslationKey.ERROR_EAP_PASSWORD_INVALID);
            }

            yield return ValidationResult.Success;
        }

        private IEnumerable<ValidationResult> ValidateRootCert()
        {
            if (string.IsNullOrWhiteSpace(RootCertThumbprint))
            {
                yield return CreateValidationError(TranslationKey.ERROR_EAP_ROOT_CERT);
            }
        }

        /// <summary>
        /// Each missing thumbprint gives its own error, so both errors can appear together.
        /// </summary>
        private IEnumerable<ValidationResult> ValidateRootClientCert()
        {
            if (string.IsNullOrWhiteSpace(RootCertThumbprint))
            {
                yield return CreateValidationError(TranslationKey.ERROR_EAP_ROOT_CERT);
            }

            if (string.IsNullOrWhiteSpace(ClientCertThumbprint))
            {
                yield return CreateValidationError(TranslationKey.ERROR_EAP_CLIENT_CERT);
            }
        }

        /// <summary>
        /// Uses the key's ToString() text as the error message and attaches no member names.
        /// </summary>
        private ValidationResult CreateValidationError(TranslationKey key)
        {
            return new ValidationResult(key.ToString());
        }
    }
}
