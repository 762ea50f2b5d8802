/*
 * Carries an active flag and the last identity string for a personal printing activity.
 */
namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting
{
	public class PPActivity : ModelBase
	{
		public bool IsActive { get; set; }
		public string LastIdentity { get; set; }
	}
}
