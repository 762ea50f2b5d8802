/*
 * Plain model holding one IsHidden flag, false by default.
 */
namespace DalroTo.BriteLio.Powershell.Models
{
    public class SecurityConfigModel
    {
        public bool IsHidden { get; set; }
    }
}
