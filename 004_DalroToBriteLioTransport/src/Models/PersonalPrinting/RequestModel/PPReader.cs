/*
 * Describes a reader as a comment, an active flag and a printer id that defaults to "1" and is
 * checked by PrinterPpId.
 */
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.Models.PersonalPrinting;
using DalroTo.BriteLio.Common.Extension;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting.RequestModel
{
    public class PPReader : ModelBase
    {
        public string Comment { get; set; }

        public bool IsActive { get; set; }

        [PrinterPpId()]
        public string PrinterID { get; set; } = "1";

        public PPReader()
        {
        }

        /// <summary>
        /// Copies Comment and PrinterId from the service. The service must be non-null because its
        /// members are read directly.
        /// </summary>
        public PPReader(ServiceConfig service, bool active)
        {
            Comment = service.Comment;
            PrinterID = service.PrinterId;
            IsActive = active;
        }
    }
}
