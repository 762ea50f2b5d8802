/*
 * Holds an optional system date and time, with no checks.
 */
namespace BriteLio.Transport.Models.Time
{
	using System;

	public class TimeSysConfig : ModelBase
	{
		public DateTime? Time { get; set; }
	}
}
