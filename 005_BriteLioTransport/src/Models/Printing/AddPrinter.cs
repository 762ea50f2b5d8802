using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.Printing
{
	/// <summary>
	/// New Printer to add
	/// </summary>
	public class AddPrinter : Printer
	{
		/// <summary>
		/// A new printer may omit its id, unlike the base Printer, which requires one.
		/// </summary>
		[PrinterId(AllowNull = true)]
		public override int? PrnUIdx { get; set; }
	}
}
