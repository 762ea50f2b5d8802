/*
 * Holds the two snmpd.conf paths, one under /etc and one under /var.
 */
namespace DalroTo.BriteLio.Config.Data.Backend.SNMP
{
    public class SnmpdPathProvider
    {
        public static string etcSnmpd = "/etc/snmp/snmpd.conf";
        public static string varSnmpd = "/var/dalroto/snmpd.conf";
    }
}
