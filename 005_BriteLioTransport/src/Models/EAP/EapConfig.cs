using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Translation;
using BriteLio.Transport.ValidationRules.EAP;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace BriteLio.Transport.Models.EAP
{
    /// <summary>
    /// Extensible authentication protocol configuration
    /// </summary>
    public class EapConfig : ModelBase
    {
        /// <summary>
        /// If extensible authentication protocol is active.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// The selected extensible authentication protocol type.
        /// </summary>
        [ValidateByRule(typeof(IsValidEapType))]
        public EAPTypes? SelectedType { get; set; }

        /// <summary>
        /// The selected extensible authentication protocol inner auth option.
        /// </summary>
        public EAPInnerAuthOption? SelectedInnerAuthOption { get; set; }

        /// <summary>
        /// The selected extensible authentication protocol auth option.
        /// </summary>
        public EAPAuthOption? SelectedAuthOption { get; set; }

        /// <summary>
        /// The username.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// The password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// The thumbprint of the root cert.
        /// </summary>
        public string RootCertThumbprint { get; set; }

        /// <summary>
        /// The thumbprint of the client cert.
        /// </summary>
        public string ClientCertThumbprint { get; set; }

        /// <summary>
        /// anonymous user
        /// </summary>
        public string AnnonymusUsername { get; set; }

        /// <summary>
        /// Validation
        /// </summary>
        /// <param name="validationContext"></param>
        /// <returns></returns>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (!IsActive)
            {
                return base.Validate(validationContext);
            }

            if ((int)EAPTypes.MD5 == (int?)this.SelectedType)
            {
                return ValidateUsernameAndPassword();
            }


            if ((int)EAPTypes.TLS == (int?)this.SelectedType)
            {
                return ValidateRootClientCert();
            }

            if ((int)EAPTypes.TTLS == (int?)this.SelectedType)
            {
                return ValidateUsernameAndPassword().Concat(ValidateRootClientCert());
            }

            if ((int)EAPTypes.PEAP == (int?)this.SelectedType)
            {
                return ValidateUsernameAndPassword().Concat(ValidateRootCert());
            }

            return base.Validate(validationContext);
        }

        private IEnumerable<ValidationResult> ValidateUsernameAndPassword()
        {
            if (string.IsNullOrWhiteSpace(this.Username))
            {
                yield return CreateValidationError(TranslationKey.ERROR_EAP_USERNAME_INVALID);
            }

            if (string.IsNullOrWhiteSpace(this.Password))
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

        private ValidationResult CreateValidationError(TranslationKey key)
        {
            return new ValidationResult(key.ToString());
        }
    }

    /// <summary>
    /// EAP Types.
    /// </summary>
    public enum EAPTypes
    {
        /// <summary>
        /// MD5 auth type.
        /// </summary>
        MD5 = 1,

        /// <summary>
        /// TLS auth type.
        /// </summary>
        TLS = 2,

        /// <summary>
        /// TTLS auth type.
        /// </summary>
        TTLS = 3,

        /// <summary>
        /// PEAP auth type.
        /// </summary>
        PEAP = 4
    }

    /// <summary>
    /// EAP authentication options.
    /// </summary>
    public enum EAPInnerAuthOption
    {
        /// <summary>
        /// PAP auth method.
        /// </summary>
        PAP = 1,

        /// <summary>
        /// CHAP auth method.
        /// </summary>
        CHAP = 2,

        /// <summary>
        /// MSCHAP auth method.
        /// </summary>
        MSCHAPV2 = 3,

        /// <summary>
        /// EAPMD5 auth method.
        /// </summary>
        EAPMD5 = 4,

        /// <summary>
        /// EAPTLS auth method.
        /// </summary>
        EAPTLS = 5
    }

    /// <summary>
    /// EAP auth option.
    /// </summary>
    public enum EAPAuthOption
    {

        /// <summary>
        /// PEAPLABEL0 auth method.
        /// </summary>
        PEAPLABEL0 = 1,

        /// <summary>
        /// PEAPLABEL1 auth method.
        /// </summary>
        PEAPLABEL1 = 2,

        /// <summary>
        /// PEAPV0 auth method.
        /// </summary>
        PEAPV0 = 3,

        /// <summary>
        /// PEAPV1 auth method.
        /// </summary>
        PEAPV1 = 4
    }
}
