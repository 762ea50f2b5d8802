/*
 * Follow-me printing settings. The feature is inactive by default, and the seat and service arrays
 * each start with one default entry.
 */
using BriteLio.Common.Attribute.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Transport.Models.PersonalPrinting
{
    public class FollowMeConfig : ModelBase
    {
        public Boolean IsActive { get; set; } = false;

        [Required]
        [Count(1, 4)]
        public SeatConfig[] SeatConfigs { get; set; } = new[] { new SeatConfig() };

        /// <summary>
        /// ConfigurationBackup walks these entries to check each ServerCertificateThumbprint
        /// against its backed-up certificates.
        /// </summary>
        [Required]
        [Count(1, 4)]
        public ServiceConfig[] ServiceConfigs { get; set; } = new[] { new ServiceConfig() };
    }
}
