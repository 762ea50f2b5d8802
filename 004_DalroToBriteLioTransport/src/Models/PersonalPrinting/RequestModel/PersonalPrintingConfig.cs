/*
 * Pairs one required settings block with a required list of servers, limited by Count(1, 4). The
 * list starts with a single PPService whose ServerUri is unset.
 */
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Common.Extension;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting.RequestModel
{
    public class PersonalPrintingConfig : ModelBase
    {
        [Required]
        public PPsettings Settings { get; set; } = new PPsettings();
        
        [Required]
        [Count(1, 4)]
        public PPService[] Servers { get; set; } = new PPService[] { new PPService() };
    }
}
