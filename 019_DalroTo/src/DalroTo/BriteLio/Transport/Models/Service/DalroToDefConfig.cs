/*
 * Default service settings: port 4000, a write timeout of 1 that must lie in 1 to 35791394, and
 * bandwidth control that is range-checked through the enable flag.
 */
namespace DalroTo.BriteLio.Transport.Models.Service
{
	using System.ComponentModel.DataAnnotations;
	using Common.Attribute.Validation;
	using ValidationRules;

	public class DalroToDefConfig : ModelBase
	{
		[Port]
		public ushort Port { get; set; } = 4000;

		public bool EnableBandwidthControl { get; set; }

		/// <summary>
		/// The range 1 to 10000 is tied by name to EnableBandwidthControl; the default of 256 lies
		/// inside it.
		/// </summary>
		[ValidateRangeIfActive(nameof(EnableBandwidthControl), 1, 10000, "ERROR_BANDWIDTH_ACTIVATED_AND_TOO_LOW")]
		public uint BandwidthControl { get; set; } = 256;

		[Range(1, 35791394, ErrorMessage = "ERROR_WRITE_TIMEOUT_INVALID")]
		public int WriteTimeout { get; set; } = 1;
	}
}
