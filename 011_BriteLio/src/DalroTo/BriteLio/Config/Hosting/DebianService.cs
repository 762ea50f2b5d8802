/*
 * Pairs each member of the Names enum with a service name string, so callers can pick a service by
 * enum value and get the string to pass on.
 */
namespace DalroTo.BriteLio.Config.Hosting
{
    using System.Collections.Generic;

    public static class DebianService
    {
        public enum Names
        {
            /// <summary>
            /// Maps to "avahi-daemon" rather than to its own name, so go through Mapping instead of
            /// calling ToString() on the enum value.
            /// </summary>
            avahi,
            networking,
            nginx,
            ntp,
            pcscd,
            rsyslog,
            snmpd,
            tpconfigfiles,
            tphubpp,
            tpzerod,
            stratodesk,
            ezhubgwclient
        }

        /// <summary>
        /// Every current Names member has an entry; a member added to the enum without one makes
        /// the indexer throw KeyNotFoundException. The readonly modifier fixes only the reference,
        /// so entries can still be changed at run time.
        /// </summary>
        public static readonly Dictionary<Names, string> Mapping = new Dictionary<Names, string>()
        {
            {
                Names.avahi,
                "avahi-daemon"
            },
            {
                Names.networking,
                "networking"
            },
            {
                Names.nginx,
                "nginx"
            },
            {
                Names.ntp,
                "ntp"
            },
            {
                Names.pcscd,
                "pcscd"
            },
            {
                Names.rsyslog,
                "rsyslog"
            },
            {
                Names.snmpd,
                "snmpd"
            },
            {
                Names.tpconfigfiles,
                "tpconfigfiles"
            },
            {
                Names.tphubpp,
                "tphubpp"
            },
            {
                Names.tpzerod,
                "tpzerod"
            },
            {
                Names.stratodesk,
                "stratodesk"
            },
            {
                Names.ezhubgwclient,
                "ezhubgwclient"
            }
        };
    }
}
