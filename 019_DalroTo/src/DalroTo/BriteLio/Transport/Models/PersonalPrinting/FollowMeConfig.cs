/*
 * Holds an on/off flag plus seat and service configuration arrays; both arrays are required, carry
 * a Count(1, 4) constraint and start with one default element.
 */
namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting
{
	using System.ComponentModel.DataAnnotations;
	using Common.Attribute.Validation;

	internal class FollowMeConfig : ModelBase
	{
		public bool IsActive { get; set; }

		[Required]
		[Count(1, 4)]
		public SeatConfig[] SeatConfigs { get; set; } = { new SeatConfig() };

		[Count(1, 4)]
		[Required]
		public ServiceConfig[] ServiceConfigs { get; set; } = { new ServiceConfig() };
	}
}
