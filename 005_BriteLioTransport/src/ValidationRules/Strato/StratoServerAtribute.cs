/*
 * Checks the Strato server value as a host or URI through the inherited HostOrUriAttribute check,
 * but only while the owning StratoConfig is active.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Models.Strato;

namespace BriteLio.Transport.ValidationRules.Strato
{
    public class StratoServerAtribute : HostOrUriAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext context)
        {
            var stratoConfig = context.ObjectInstance as StratoConfig;
            // Used on any object other than a StratoConfig, it throws rather than returning a
            // failed result.
            if (stratoConfig == null)
            {
                throw new Exception("This Is For StratoDesk only!");
            }

            // An inactive config skips the host check, so any value passes.
            if (!stratoConfig.IsActive)
            {
                return ValidationResult.Success;
            }

            return IsValidHostOrUrl(value, context);
        }

    }
}
