/*
 * Plain model holding one Enabled flag, false by default.
 */
namespace DalroTo.BriteLio.Powershell.Models
{
    public class SnmpProxyViewModel
    {
        public bool Enabled { get; set; }
    }
}
