/*
 * Host-or-URI check for StratoConfig only. Any other object instance throws, and an inactive
 * config passes. An active config is judged by the inherited IsValidHostOrUrl with the default
 * schemes, host kinds and AllowEmpty setting.
 */
using System;
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Transport.Models.Strato;

namespace DalroTo.BriteLio.Transport.ValidationRules.Strato
{
    public class StratoServerAtribute : HostOrUriAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext context)
        {
            var stratoConfig = context.ObjectInstance as StratoConfig;

            if (stratoConfig == null)
            {
                throw new Exception("This Is For StratoDesk only!");
            }

            if (stratoConfig.IsActive == false)
            {
                return ValidationResult.Success;
            }

            return IsValidHostOrUrl(value, context);
        }
    }
}
