/*
 * Field container that carries pull printing settings from the Get cmdlet to the piped Set cmdlet.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.PullPrinting
{
	using global::BriteLio.Transport.Models.PersonalPrinting;

	public class PullPrintingVieModel
	{
		public bool IsActive;
		public PersonalPrintingType PpType;
		public JobHandlingMode JobHandlingMode;
		public string Password;
	
	}

}
