/*
 * Per-printer SNMP settings, with the same version-based checks as its base.
 */
namespace DalroTo.BriteLio.Transport.Models.SNMP
{
    public class SnmpPrinterConfig : BaseManagerSnmpConfig
    {
    }
}
