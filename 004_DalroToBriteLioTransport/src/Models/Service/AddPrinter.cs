/*
 * Printer variant used for adding, where the printer index may still be unset.
 */
using DalroTo.BriteLio.Common.Attribute.Validation;

namespace DalroTo.BriteLio.Transport.Models.Service
{
    public class AddPrinter : Printer
    {
        [PrinterId(AllowNull = true)] // HTML form may submit ""
        public override int? PrnUIdx { get; set; }
    }
}
