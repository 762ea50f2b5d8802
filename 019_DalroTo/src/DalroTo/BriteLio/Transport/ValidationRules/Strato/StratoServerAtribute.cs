/*
 * Validates the Strato server field only while its StratoConfig is active, reusing the host-or-URL
 * check of the base attribute.
 */
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Transport.Models.Strato;

namespace DalroTo.BriteLio.Transport.ValidationRules.Strato
{
    internal class StratoServerAtribute : HostOrUriAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext context)
        {
            var rootObject = context.ObjectInstance as StratoConfig;
            // Applying it to a member of any other type throws rather than returning a validation
            // error.
            if (rootObject == null)
                throw new System.Exception("This Is For StratoDesk only!");
            if (!rootObject.IsActive)
                return ValidationResult.Success;

            return IsValidHostOrUrl(value, context);
        }
    }
}
