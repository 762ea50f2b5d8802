/*
 * Aggregates a request: an active flag and a selected type as public fields, a required reader
 * array marked Count(1, 4), and personal and pull printing sub-configs that start non-null.
 */
namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting.RequestModel
{
	using System.ComponentModel.DataAnnotations;
	using Common.Attribute.Validation;

	public class PPRequestModel : ModelBase
	{
		public bool IsActive;

		public PersonalPrintingType Selected;

		[Required]
		[Count(1, 4)]
		public PPReader[] Readers { get; set; } = { new PPReader() };

		public PersonalPrintingConfig PersonalPrinting { get; set; } = new PersonalPrintingConfig();

		public PullPrintingConfig PullPrinting { get; set; } = new PullPrintingConfig();
	}
}
