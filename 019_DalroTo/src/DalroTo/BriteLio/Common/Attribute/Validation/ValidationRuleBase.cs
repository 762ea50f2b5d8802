/*
 * Base for rules run by ValidateByRuleAttribute. IsValid checks that the containing object in
 * context.ObjectInstance is a T and hands it, together with the property value passed in as
 * instance, to IsValidIntern. Any other container fails with ErrorMessage against the member name.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace DalroTo.BriteLio.Common.Attribute.Validation
{
    internal abstract class ValidationRuleBase<T> : IValidationRule
        where T : class
    {
        public string ErrorMessage { get; set; }

        public ValidationResult IsValid(object instance, ValidationContext context)
        {
            if (context.ObjectInstance is T value)
            {
                return IsValidIntern(value, instance, context);
            }
            return new ValidationResult(ErrorMessage, Enumerable.Repeat(context.MemberName, 1));
        }

        protected abstract ValidationResult IsValidIntern(T instance, object property, ValidationContext context);
    }
}
