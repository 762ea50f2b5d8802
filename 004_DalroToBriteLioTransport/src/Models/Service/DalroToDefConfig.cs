/*
 * Default service settings: listening port, an optional bandwidth limit and a write timeout, each
 * with a starting value.
 */
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Attribute.Validation;

namespace DalroTo.BriteLio.Transport.Models.Service
{
    public class DalroToDefConfig : ModelBase
    {
        [Port]
        public ushort Port { get; set; } = 4000;

        public bool EnableBandwidthControl { get; set; }

        /// <summary>
        /// The bounds 1 to 10000 are tied to EnableBandwidthControl; the default is 256.
        /// </summary>
        [ValidateRangeIfActive(nameof(EnableBandwidthControl), 1, 10000, "ERROR_BANDWIDTH_ACTIVATED_AND_TOO_LOW")]
        public uint BandwidthControl { get; set; } = 256;

        /// <summary>
        /// The default of 1 sits at the lowest allowed value.
        /// </summary>
        [Range(1, 35791394, ErrorMessage = "ERROR_WRITE_TIMEOUT_INVALID")]
        public int WriteTimeout { get; set; } = 1;
    }
}
