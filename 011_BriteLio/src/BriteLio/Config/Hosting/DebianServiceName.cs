/*
 * Host services that can be managed. Each member is pinned to an explicit integer from 0 to 13, so
 * reordering the members does not change their values.
 */
namespace BriteLio.Config.Hosting
{
    public enum DebianServiceName
    {
        avahi=0,
        nginx=1,
        ntp=2,
        pcscd=3,
        rsyslog=4,
        promtail=5,
        tpconfigfiles=6,
        tphubpp=7,
        snmpd=8,
        tpzerod=9,
        systemdconfig=10,
        networking=11,
        NetworkManager=12,
        ezhubgwclient=13,
    }
}
