/*
 * Time settings in which both the NTP part and the system part are required, each validated in
 * depth.
 */
namespace BriteLio.Transport.Models.Time
{
	using Common.Attribute.Validation;

	public class TimeConfig : ModelBase
	{
		[ExtRequired]
		[ValidateObject]
		public TimeNtpConfig Ntp { get; set; }

		[ExtRequired]
		[ValidateObject]
		public TimeSysConfig Sys { get; set; }
	}
}
