/*
 * Request model for personal printing that combines the reader list, the selected printing type
 * and the personal and pull printing sub-configurations.
 */
using BriteLio.Common.Attribute.Validation;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Transport.Models.PersonalPrinting.RequestModel
{
    public class PPRequestModel : ModelBase
    {
        public bool IsActive;

        /// <summary>
        /// Starts with one default reader so a fresh model already has a populated array for the
        /// Required and Count checks.
        /// </summary>
        [Required]
        [Count(1, 4)]
        public PPReader[] Readers { get; set; } = new[] { new PPReader() };

        public PersonalPrintingType Selected;

        public PersonalPrintingConfig PersonalPrinting { get; set; } = new PersonalPrintingConfig();

        public PullPrintingConfig PullPrinting { get; set; } = new PullPrintingConfig();
    }
}
