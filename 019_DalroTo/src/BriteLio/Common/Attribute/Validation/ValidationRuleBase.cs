/*
 * Base for rules that need the whole object being validated. IsValid casts the context's object to
 * T and hands it, with the member value, to the subclass's IsValidIntern.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace BriteLio.Common.Attribute.Validation
{
    internal abstract class ValidationRuleBase<T> : IValidationRule where T : class
    {
        #region Public Properties

        public string ErrorMessage { get; set; }

        #endregion Public Properties

        #region Public Methods

        public ValidationResult IsValid(object instance, ValidationContext context)
        {
            var objectInstance = context.ObjectInstance as T;
            if (objectInstance != null)
            {
                return IsValidIntern(objectInstance, instance, context);
            }

            // When the object being validated is not a T, the rule fails with ErrorMessage tied to
            // the member name and never reaches IsValidIntern.
            return new ValidationResult(ErrorMessage, Enumerable.Repeat(context.MemberName, 1));
        }

        #endregion Public Methods

        #region Protected Methods

        protected abstract ValidationResult IsValidIntern(T instance, object property, ValidationContext context);

        #endregion Protected Methods
    }
}
