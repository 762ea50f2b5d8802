using DalroTo.BriteLio.Common.Network.NetworkAdapter;

namespace DalroTo.BriteLio.Config.Hosting
{
    /// <summary>
    /// Managed system services, with members named in lowercase like the services they stand for.
    /// </summary>
    public enum DebianServiceName
    {
        /// <summary>
        /// The zeroconf service
        /// </summary>
        tpzerod,
        /// <summary>
        /// The network time protocol daemon
        /// </summary>
        ntp,
        /// <summary>
        /// The network protocol stack
        /// </summary>
        networking,
        /// <summary>
        /// The personal printing service
        /// </summary>
        tphubpp,
        /// <summary>
        /// The system log service
        /// </summary>
        rsyslog,
        /// <summary>
        /// The simple network management protocol service
        /// </summary>
        snmpd,
        /// <summary>
        /// The web server
        /// </summary>
        nginx,
        /// <summary>
        /// The tpconfig file service
        /// </summary>
        tpconfigfiles,
    }
}
