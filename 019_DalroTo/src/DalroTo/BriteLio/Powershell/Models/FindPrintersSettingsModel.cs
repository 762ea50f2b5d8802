/*
 * Plain settings holder with two boolean flags, both false by default.
 */
namespace DalroTo.BriteLio.Powershell.Models
{
    public class FindPrintersSettingsModel
    {
        public bool IsActive { get; set; }
        public bool IsAutoAddActive { get; set; }
    }
}
