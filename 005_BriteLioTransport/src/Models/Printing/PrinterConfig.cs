/*
 * Holds the printer list and the default printer id, and checks the list as a whole: the default
 * must match a printer, ids must be unique and names must be unique. Each failed check adds one
 * result tied to Printers.
 */
namespace BriteLio.Transport.Models.Printing
{
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.Linq;
	using Common.Attribute.Validation;
	using Translation;

	public class PrinterConfig : ModelBase
	{
		[ValidateObject( ErrorMessage = "ERROR_PRINTER_INVALID" )]
		public IEnumerable<Printer> Printers       { get; set; } = Enumerable.Empty<Printer>();
		[PrinterId(AllowNull = true)]
		public int?                 DefaultPrinter { get; set; }

		public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
		{
			// The default is checked only when the list is non-empty, so a default with no
			// printers passes; printers 1 and 2 with default 3 fail.
			if( DefaultPrinter.HasValue && Printers.Any() && Printers.All( p => p.PrnUIdx != DefaultPrinter ) )
			{
				yield return new ValidationResult( TranslationKey.ERROR_PRINTER_DEFAULT_UIDX_INVALID.ToString(),
				                                   new[] { nameof( Printers ) } );
            }

            // GroupBy puts null keys into one group, so two printers without an id count as
            // duplicates.
            if (Printers.GroupBy( c => c.PrnUIdx ).Any( c => c.Count() > 1 ))
            {
	            yield return new ValidationResult(TranslationKey.ERROR_PRINTER_NOT_UNIQUE_UIDX.ToString(), new[] { nameof(Printers) });
            }

            // The default string comparison is case-sensitive, so "Office" and "office" are not
            // duplicates.
            if (Printers.GroupBy( c => c.PrnName ).Any( c => c.Count() > 1 ))
            {
	            yield return new ValidationResult(TranslationKey.ERROR_PRINTER_NOT_UNIQUE_NAME.ToString(), new[] { nameof(Printers) });
            }
		}
	}
}
