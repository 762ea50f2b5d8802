using System.Collections.Generic;
using System.Linq;
using BriteLio.Transport.Translation;
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.Printing
{
    /// <summary>
    /// Printer list settings, checked for a valid default printer and for unique indexes and names.
    /// </summary>
    public class PrinterConfig : ModelBase
    {
        [ValidateObject(ErrorMessage = "ERROR_PRINTER_INVALID")]
        public IEnumerable<Printer> Printers { get; set; } = Enumerable.Empty<Printer>();

        [PrinterId(AllowNull = true)]
        public int? DefaultPrinter { get; set; } = null;

        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // The selected default printer must be in the list of printers.
            if (DefaultPrinter != null && Printers.Any() && Printers.All(p => p.PrnUIdx != DefaultPrinter))
            {
                yield return new ValidationResult(TranslationKey.ERROR_PRINTER_DEFAULT_UIDX_INVALID.ToString(), new[] { nameof(Printers) });
            }

            // Grouping by index flags any repeat. Indexes 1, 1 and 2 give one error, however many
            // duplicates there are.
            if (Printers.GroupBy(c => c.PrnUIdx).Any(c => c.Count() > 1))
            {
                yield return new ValidationResult(TranslationKey.ERROR_PRINTER_NOT_UNIQUE_UIDX.ToString(), new[] { nameof(Printers) });
            }

            // Names are grouped by default string equality, so "Lab" and "lab" count as different
            // names.
            if (Printers.GroupBy(c => c.PrnName).Any(c => c.Count() > 1))
            {
                yield return new ValidationResult(TranslationKey.ERROR_PRINTER_NOT_UNIQUE_NAME.ToString(), new[] { nameof(Printers) });
            }
        }
    }
}
