/*
 * Requires the validated value to be 8 to 32 characters long whenever a sibling property, named in
 * the constructor and read by reflection, holds non-blank text. Unlike the other SNMP passphrase
 * attributes, it applies no character pattern, so a value containing double quotes is accepted
 * once its length fits.
 */
using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Models.SNMP;
using System.ComponentModel.DataAnnotations;
using System.Reflection;


namespace BriteLio.Transport.ValidationRules.SNMP
{
 public class ValidateSnmpVersion :ValidationAttribute
    {
        private readonly string _propertyName;

        public ValidateSnmpVersion(string propertyName)
        {
            _propertyName = propertyName;
        }

        protected override ValidationResult IsValid(object? passphrase, ValidationContext validationContext)
        {
            // The property is looked up by the name given to the attribute on the validated type.
            var property = validationContext.ObjectType.GetProperty(_propertyName);
            if (property == null)
            {
                return new ValidationResult($"Unknown property: {_propertyName}.");
            }
            var username = property.GetValue(validationContext.ObjectInstance)?.ToString();
            string? rPassphrase;
            if (passphrase != null)
                rPassphrase = passphrase.ToString();
            else
                rPassphrase = null;
            // A blank or absent sibling value skips the length check, so even a null validated
            // value then succeeds.
            if (!string.IsNullOrWhiteSpace(username))
            {
                if (string.IsNullOrEmpty(rPassphrase) || rPassphrase.Length < 8 || rPassphrase.Length > 32)
                {
                    return new ValidationResult(this.ErrorMessage = "SNMP_PASSWORD_LENGTH_ERROR");
                }
            }
            return ValidationResult.Success;
        }
    }
}
