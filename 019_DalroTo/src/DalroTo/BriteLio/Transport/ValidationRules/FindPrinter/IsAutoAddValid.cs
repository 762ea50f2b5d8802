/*
 * Checks that automatic adding of printers is only switched on while printer discovery itself is
 * active.
 */
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.Models.DiscoverPrinter;
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.ValidationRules.FindPrinter
{
    internal class IsAutoAddValid : ValidationRuleBase<DiscoverConfig>
    {
        protected override ValidationResult IsValidIntern(DiscoverConfig instance, object property, ValidationContext context)
        {
            // Missing auto-add settings fail with a literal message instead of a translation key.
            if (instance.AutoAddServiceSettings == null)
                return new ValidationResult("INVALID AUTOADDSERVICECONFIG");

            // Example: discovery off with auto-add on fails; both off, or discovery on, passes.
            if (instance.IsActive == false && instance.AutoAddServiceSettings.IsActive)
                return new ValidationResult(TranslationKey.FIND_PRINTER_ERROR_AUTOADD.ToString());

            return ValidationResult.Success;
        }
    }
}
