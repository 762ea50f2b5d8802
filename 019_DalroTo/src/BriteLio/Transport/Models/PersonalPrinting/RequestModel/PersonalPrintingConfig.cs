using BriteLio.Common.Attribute.Validation;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Transport.Models.PersonalPrinting.RequestModel
{
    /// <summary>
    /// Bundles the personal printing settings with a server list that starts with one default
    /// server.
    /// </summary>
    public class PersonalPrintingConfig : ModelBase
    {
        [Required]
        public PPsettings Settings { get; set; } = new PPsettings();

        [Required]
        [Count(1, 4)]
        public PPService[] Servers { get; set; } = new[] { new PPService() };
    }
}
