/*
 * Holds the printer list and an optional default printer id. Each printer is validated through
 * ValidateObject. Validate then adds rules across the whole list: the default must exist in it,
 * and printer indices and names must be unique.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.Models.Service
{
    public class PrinterConfig : ModelBase
    {
        [PrinterId(AllowNull = true)]
        public int? DefaultPrinter { get; set; }

        [ValidateObject(ErrorMessage = "ERROR_PRINTER_INVALID")]
        public IEnumerable<Printer> Printers { get; set; } = Enumerable.Empty<Printer>();

        /// <summary>
        /// The three checks run independently, so a single call can yield up to three errors, all
        /// attached to Printers.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // With an empty list, the default is not checked. For example, printers with PrnUIdx 1
            // and 2 and a default of 3 yield ERROR_PRINTER_DEFAULT_UIDX_INVALID.
            if (DefaultPrinter != null && Printers.Any() && Printers.All(p => p.PrnUIdx != DefaultPrinter))
            {
                yield return new ValidationResult(TranslationKey.ERROR_PRINTER_DEFAULT_UIDX_INVALID.ToString(), new string[] { nameof(Printers) });
            }

            // Grouping uses default equality, so two printers with PrnUIdx 2 form a group of count
            // 2 and trigger the error.
            if (Printers.GroupBy(c => c.PrnUIdx).Any(c => c.Count() > 1))
            {
                yield return new ValidationResult(TranslationKey.ERROR_PRINTER_NOT_UNIQUE_UIDX.ToString(), new string[] { nameof(Printers) });
            }

            if (Printers.GroupBy(c => c.PrnName).Any(c => c.Count() > 1))
            {
                yield return new ValidationResult(TranslationKey.ERROR_PRINTER_NOT_UNIQUE_NAME.ToString(), new string[] { nameof(Printers) });
            }
        }
    }
}
