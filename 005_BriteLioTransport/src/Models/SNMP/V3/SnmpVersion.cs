namespace BriteLio.Transport.Models.SNMP.V3
{
    /// <summary>
    /// SNMP version.
    /// </summary>
    public enum SnmpVersion
    {
        /// <summary>
        /// SNMP version 1.
        /// </summary>
        V1 = 1,

        /// <summary>
        /// SNMP version 3.
        /// </summary>
        V3 = 2
    }
}
