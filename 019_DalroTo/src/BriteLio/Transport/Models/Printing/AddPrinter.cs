using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.Printing
{
    /// <summary>
    /// Transportklasse zum hinzufügen eines Druckers
    /// </summary>
    /// <seealso cref="BriteLio.Transport.Models.Printing.PrinterConfig" />
    internal class AddPrinter : Printer
    {
        /// <summary>
        /// Unlike Printer, the index may be null when adding a printer.
        /// </summary>
        [PrinterId(AllowNull = true)]
        public override int? PrnUIdx { get; set; }
    }
}
