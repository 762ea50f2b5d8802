namespace BriteLio.Transport.Models.SNMP.V3
{
    /// <summary>
    /// SNMP authentication type.
    /// </summary>
    public enum AuthenticationType
    {
        /// <summary>
        /// MD5 authentication type.
        /// </summary>
        MD5 = 0,

        /// <summary>
        /// SHA authentication type.
        /// </summary>
        SHA = 1,
        SHA1 = SHA,
    }
}
