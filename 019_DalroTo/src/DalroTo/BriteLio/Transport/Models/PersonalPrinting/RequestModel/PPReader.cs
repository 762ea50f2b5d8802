/*
 * Describes one reader by comment, printer ID and active flag; it is either built empty with
 * printer ID "1" or copied from a ServiceConfig.
 */
namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting.RequestModel
{
	using Common.Attribute.Validation;

	public class PPReader : ModelBase
	{
		public string Comment { get; set; }

		[PrinterPpId]
		public string PrinterID { get; set; } = "1";

		public bool IsActive { get; set; }

		public PPReader()
		{
		}

		/// <summary>
		/// Reads comment and printer ID from the service, so a null service throws a
		/// NullReferenceException.
		/// </summary>
		public PPReader(ServiceConfig service, bool active)
		{
			Comment = service.Comment;
			PrinterID = service.PrinterId;
			IsActive = active;
		}
	}
}
