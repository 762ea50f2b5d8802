/*
 * Validation attribute that checks presence only: a null or non-string value fails with
 * ERROR_INVALID_PRINTER_ID unless AllowNull is set, and any string, even an empty one, passes.
 */
using System.ComponentModel.DataAnnotations;

namespace DalroTo.BriteLio.Common.Attribute.Validation
{
    internal class PrinterPpId : ValidationAttribute
    {
        public PrinterPpId()
        {
            ErrorMessage = "ERROR_INVALID_PRINTER_ID";
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            string strval = value as string;
            if(strval == null)
            {
                return AllowNull ? ValidationResult.Success : new ValidationResult(ErrorMessage);
            }
            return ValidationResult.Success;
        }

        public bool AllowNull { get; set; }
    }
}
