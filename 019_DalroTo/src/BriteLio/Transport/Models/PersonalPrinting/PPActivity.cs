/*
 * Reports whether personal printing is active and the last identity seen.
 */
namespace BriteLio.Transport.Models.PersonalPrinting
{
    public class PPActivity : ModelBase
    {
        public bool IsActive { get; set; }
        public string LastIdentity { get; set; }
    }
}
