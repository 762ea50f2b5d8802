/*
 * Extends ValidationException with the name of the validated item, kept from the constructor and
 * read back through GetTypeName.
 */
namespace DalroTo.BriteLio.Powershell.Exceptions
{
    using System.ComponentModel.DataAnnotations;

    public class PsValidationException : ValidationException
    {
        private readonly string item;

        public PsValidationException(ValidationResult validationResult, ValidationAttribute validatingAttribute, object value, string itemName)
                                    : base(validationResult, validatingAttribute, value)
        {
            this.item = itemName;
        }

        /// <summary>
        /// Returns the itemName passed to the constructor.
        /// </summary>
        public string GetTypeName()
        {
            return item;
        }
    }
}
