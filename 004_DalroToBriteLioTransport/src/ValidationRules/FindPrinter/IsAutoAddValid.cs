/*
 * Rejects a discovery config whose auto-add service is switched on while discovery itself is off.
 * A null AutoAddServiceSettings fails first with a fixed text, so the IsActive read below never
 * meets null.
 */
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.Models.DiscoverPrinter;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.ValidationRules.FindPrinter
{
    class IsAutoAddValid : ValidationRuleBase<DiscoverConfig>
    {
        protected override ValidationResult IsValidIntern(DiscoverConfig instance, object property, ValidationContext context)
        {
            if(instance.AutoAddServiceSettings == null)
            {
                return new ValidationResult("INVALID AUTOADDSERVICECONFIG");
            }

            // Only this combination fails. Discovery on passes whether auto-add is on or off.
            if (instance.IsActive == false && instance.AutoAddServiceSettings.IsActive == true)
            {
                return new ValidationResult(TranslationKey.FIND_PRINTER_ERROR_AUTOADD.ToString());
            }

            return ValidationResult.Success;
        }
    }
}
