/*
 * Default service settings with set starting values: port 4000, bandwidth 256 and write timeout 1.
 */
namespace BriteLio.Transport.Models.Service
{
	using System.ComponentModel.DataAnnotations;
	using Common.Attribute.Validation;

	public class DalroToDefConfig : ModelBase
	{
		[Port]
		public ushort Port                      { get; set; } = 4000;
		public bool   EnableBandwidthControl    { get; set; }

		/// <summary>
		/// The 1 to 10000 range is tied by name to EnableBandwidthControl, so a value such as 0 is
		/// judged only together with that flag.
		/// </summary>
		[ValidateRangeIfActive(nameof(EnableBandwidthControl),
		                       min:               1,
		                       max:               10000,
		                       "ERROR_BANDWIDTH_ACTIVATED_AND_TOO_LOW")]
		public uint   BandwidthControl          { get; set; } = 256;
		public bool   AdjustUsernameEnabled     { get; set; }

		/// <summary>
		/// Range bounds are inclusive, so 1 and 35791394 both pass and 0 fails.
		/// </summary>
		[Range(1,
		       35791394,
		       ErrorMessage = "ERROR_WRITE_TIMEOUT_INVALID")]
		public int     WriteTimeout             { get; set; } = 1;

		/// <summary>
		/// At most 48 characters, plus a separate user-name format check.
		/// </summary>
		[StringLength(48, ErrorMessage = "ERROR_ADDITIONAL_USER_NAME_INVALID")]
		[AdjustUserName]
		public string AdjustUsername             { get; set; }
	}
}
