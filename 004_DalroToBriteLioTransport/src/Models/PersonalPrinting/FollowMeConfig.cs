/*
 * Holds the personal printing setup as seats plus services and an active flag. Both arrays are
 * required, are limited by Count(1, 4), and start with one default entry.
 */
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Attribute.Validation;

namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting
{
    public class FollowMeConfig : ModelBase
    {
        [Required]
        [Count(1, 4)]
        public SeatConfig[] SeatConfigs { get; set; } = new SeatConfig[] { new SeatConfig() };

        [Required]
        [Count(1, 4)]
        public ServiceConfig[] ServiceConfigs { get; set; } = new ServiceConfig[] { new ServiceConfig() };

        public bool IsActive { get; set; }
    }
}
