/*
 * Printer variant whose overridden ID accepts null, unlike the base class, which rejects it.
 */
namespace DalroTo.BriteLio.Transport.Models.Service
{
	using Common.Attribute.Validation;

	internal class AddPrinter : Printer
	{
		[PrinterId(AllowNull = true)]
		public override int? PrnUIdx { get; set; }
	}
}
