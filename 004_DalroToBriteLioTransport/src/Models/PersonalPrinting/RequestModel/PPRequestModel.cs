/*
 * Carries a personal printing request: an active flag, a Selected type, and one to four readers,
 * which start with a single default one.
 */
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.ValidationRules.PersonalPrinting;
using DalroTo.BriteLio.Transport.Models.PersonalPrinting;
using DalroTo.BriteLio.Common.Extension;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting.RequestModel
{
    public class PPRequestModel : ModelBase
    {
        public bool IsActive;
        public PersonalPrintingType Selected;

        [Required]
        [Count(1, 4)]
        public PPReader[] Readers { get; set; } = new PPReader[] { new PPReader() };

        /// <summary>
        /// Both the personal and the pull printing configurations are always present as new
        /// instances, whatever Selected holds.
        /// </summary>
        public PersonalPrintingConfig PersonalPrinting { get; set; } = new PersonalPrintingConfig();
        public PullPrintingConfig PullPrinting { get; set; } = new PullPrintingConfig();
    }
}
