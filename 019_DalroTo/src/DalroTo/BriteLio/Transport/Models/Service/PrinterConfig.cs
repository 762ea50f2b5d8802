/*
 * A printer list plus an optional default printer ID. Validate checks that the default names a
 * listed printer and that IDs and names are each unique, attaching every error to Printers, so up
 * to three errors can be reported.
 */
namespace DalroTo.BriteLio.Transport.Models.Service
{
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.Linq;
	using Common.Attribute.Validation;
	using Translation;

	public class PrinterConfig : ModelBase
	{
		[ValidateObject(ErrorMessage = "ERROR_PRINTER_INVALID")]
		public IEnumerable<Printer> Printers { get; set; } = Enumerable.Empty<Printer>();

		[PrinterId(AllowNull = true)]
		public int? DefaultPrinter { get; set; }

		public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
		{
			// Skipped when there is no default or no printers: a default of 3 with an empty list
			// passes, while with printers 1 and 2 it fails.
			if (DefaultPrinter.HasValue && Printers.Any())
			{
				if (Printers.All(p => p.PrnUIdx != DefaultPrinter))
				{
					yield return new ValidationResult(TranslationKey.ERROR_PRINTER_DEFAULT_UIDX_INVALID.ToString(), new[] { nameof(Printers) });
				}
			}

			// GroupBy puts null keys into one group, so two printers with null IDs or null names
			// count as duplicates; names are compared case-sensitively by the default comparer.
			if (Printers.GroupBy(c => c.PrnUIdx).Any(c => c.Count() > 1))
			{
				yield return new ValidationResult(TranslationKey.ERROR_PRINTER_NOT_UNIQUE_UIDX.ToString(), new[] { nameof(Printers) });
			}
			if (Printers.GroupBy(c => c.PrnName).Any(c => c.Count() > 1))
			{
				yield return new ValidationResult(TranslationKey.ERROR_PRINTER_NOT_UNIQUE_NAME.ToString(), new[] { nameof(Printers) });
			}
		}
	}
}
