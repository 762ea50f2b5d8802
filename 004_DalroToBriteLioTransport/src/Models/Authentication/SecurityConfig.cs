using DalroTo.BriteLio.Common.Attribute.Validation;
using System.ComponentModel.DataAnnotations;

namespace DalroTo.BriteLio.Transport.Models.Authentication
{
    /// <summary>
    /// Data class for change security action.
    /// </summary>
    public class ChangeSecurityData
    {
        /// <summary>
        /// Is hidden (default true)
        /// </summary>
        public bool IsHidden { get; set; } = true;
    }

    /// <summary>
    /// Holds all data properties for security settings
    /// </summary>
    public class SecurityConfig : ModelBase
    {
        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [password asterisk].
        /// </summary>
        public bool IsHidden { get; set; }
    }

    /// <summary>
    /// Data class for authentication
    /// </summary>
    public class AuthenticationData
    {
        /// <summary>
        /// Password.
        /// </summary>
        public string Password { get; set; }
    }

    /// <summary>
    /// Data class to change password.
    /// </summary>
    public class ChangePasswordData : ModelBase
    {
        /// <summary>
        /// Old password.
        /// </summary>
        [ExtRequired]
        public string PasswordOld { get; set; }

        /// <summary>
        /// New password.
        /// </summary>
        [ExtRequired]
        [Password]
        [StringLength(256, MinimumLength = 8, ErrorMessage = "ERROR_PASSWORD_LENGTH")]
        public string PasswordNew { get; set; }

        /// <summary>
        /// Confirm password
        /// </summary>
        [ExtRequired]
        [Password]
        [StringLength(256, MinimumLength = 8, ErrorMessage = "ERROR_PASSWORD_LENGTH")]
        public string PasswordCon { get; set; }

        /// <summary>
        /// Validate this instance.
        /// </summary>
        /// <param name="validationContext">The validation context.</param>
        /// <returns>
        /// The validation results.
        /// </returns>
        public override System.Collections.Generic.IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // The static string.Equals compares ordinally and case matters, so "Secret1" and
            // "secret1" do not match. Two nulls count as equal, so this check passes when both are
            // missing.
            if (!string.Equals(this.PasswordNew, this.PasswordCon))
            {
                yield return new ValidationResult("ERROR_PASSWORD_NOT_MATCHING");
            }

            // Both checks always run, so one call can yield two errors. Because null equals null,
            // an empty form also reports new-equals-old here.
            if (string.Equals(this.PasswordNew, this.PasswordOld))
            {
                yield return new ValidationResult("ERROR_PASSWORD_NEW_EQUALS_OLD");
            }
        }
    }
}
