/*
 * Holds authentication request and configuration models: a bare password holder, a password-change
 * request that cross-checks its three passwords beyond the per-field attributes, a security
 * configuration, and a token record created with a timestamp and a random identifier.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.Authentication;

public class AuthenticationData
{
    #region Properties

    public string Password { get; set; }

    #endregion
}

public class ChangePasswordData : ModelBase
{
    #region Properties

    [ExtRequired]
    public string PasswordOld { get; set; }

    [ExtRequired]
    [Password]
    [StringLength(256, MinimumLength = 8, ErrorMessage = "ERROR_PASSWORD_LENGTH")]
    public string PasswordNew { get; set; }

    [ExtRequired]
    [Password]
    [StringLength(256, MinimumLength = 8, ErrorMessage = "ERROR_PASSWORD_LENGTH")]
    public string PasswordCon { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Both checks run independently, so one request can yield both errors. For example, new
    /// "abc12345", confirmation "abc12346" and old "abc12345" gives a mismatch on PasswordCon and a
    /// reuse error on both new fields. string.Equals treats two nulls as equal.
    /// </summary>
    public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        // Check confrimation
        if (!string.Equals(PasswordNew, PasswordCon))
        {
            yield return new ValidationResult("ERROR_PASSWORD_NOT_MATCHING", new[] { nameof(PasswordCon) });
        }

        // Check equality
        if (string.Equals(PasswordNew, PasswordOld))
        {
            yield return new ValidationResult("ERROR_PASSWORD_NEW_EQUALS_OLD", new[] { nameof(PasswordCon), nameof(PasswordNew) });
        }
    }

    #endregion
}

public class SecurityConfig : ModelBase
{
    #region Properties

    public string Password { get; set; }

    public string HashedPassword { get; set; }

    public bool IsHidden { get; set; }
    #endregion
}

/// <summary>
/// this class is for changing the security config
/// </summary>
public class ChangeSecurityData
{
    #region Properties

    public bool IsHidden { get; set; } = true;

    #endregion
}

public class TokenConfig : ModelBase
{
    #region Methods

    public static TokenConfig CreateInstance()
    {
        // The token is a fresh GUID in its default hyphenated 36-character form, stamped with UTC
        // time.
        return new TokenConfig
        {
            Created = DateTime.UtcNow,
            Token = Guid.NewGuid().ToString()
        };
    }

    #endregion

    #region Properties

    public DateTime Created { get; set; }

    public string Token { get; set; }

    #endregion
}
