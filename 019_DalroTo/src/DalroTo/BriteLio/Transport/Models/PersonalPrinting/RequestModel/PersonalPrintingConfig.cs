/*
 * Combines required settings with a required server array marked Count(1, 4); both start
 * populated, so a fresh instance has one empty server.
 */
namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting.RequestModel
{
	using System.ComponentModel.DataAnnotations;
	using Common.Attribute.Validation;

	public class PersonalPrintingConfig : ModelBase
	{
		[Required]
		public PPsettings Settings { get; set; } = new PPsettings();

		[Required]
		[Count(1, 4)]
		public PPService[] Servers { get; set; } = { new PPService() };
	}
}
