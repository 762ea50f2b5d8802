/*
 * Settings for the Strato service: an active switch, a server URL limited to http or https, and an
 * interval.
 */
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.ValidationRules.Strato;

namespace DalroTo.BriteLio.Transport.Models.Strato
{
    public class StratoConfig : ModelBase
    {
        public bool IsActive { get; set; } = true;

        /// <summary>
        /// Up to 255 characters, must not be empty, and defaults to tcmgr.
        /// </summary>
        [StringLength(255)]
        [StratoServerAtribute(AllowEmpty = false, Schemes = new[] { "http", "https" })]
        public string Server { get; set; } = "tcmgr";

        /// <summary>
        /// The range 1 to 1.8446744073709552E19 is checked only while IsActive; the default is 60.
        /// </summary>
        [ValidateRangeIfActive(nameof(IsActive), (double)1, (double)1.8446744073709552E19, "STRATO_ERROR_INTERVALL")]
        public uint Interval { get; set; } = 60;
    }
}
