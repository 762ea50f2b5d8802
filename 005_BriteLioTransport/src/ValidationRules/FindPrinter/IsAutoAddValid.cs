/*
 * Checks that a DiscoverConfig has auto-add settings and that auto-add is not switched on while
 * discovery itself is off.
 */
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Models.DiscoverPrinter;

namespace BriteLio.Transport.ValidationRules.FindPrinter
{
    public class IsAutoAddValid : ValidationRuleBase<DiscoverConfig>
    {
        protected override ValidationResult IsValidIntern(DiscoverConfig instance, object property, ValidationContext context)
        {
            if (instance.AutoAddServiceSettings == null)
                return new ValidationResult("INVALID AUTOADDSERVICECONFIG");
            // Only this combination fails: with discovery off, auto-add must be off, while both on
            // or both off pass.
            if (!instance.IsActive && instance.AutoAddServiceSettings.IsActive)
                return new ValidationResult("FIND_PRINTER_ERROR_AUTOADD");
            return System.ComponentModel.DataAnnotations.ValidationResult.Success;
        }
    }
}
