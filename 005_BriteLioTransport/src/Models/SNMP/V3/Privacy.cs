namespace BriteLio.Transport.Models.SNMP.V3
{
    /// <summary>
    /// Privacy for SNMP privacyUsm setting.
    /// </summary>
    public enum Privacy
    {
        /// <summary>
        /// NONE for SNMP privacyUsm setting.
        /// </summary>
        NONE = 0,

        /// <summary>
        /// DES for SNMP privacyUsm setting.
        /// </summary>
        DES = 1,

        /// <summary>
        /// AES for SNMP privacyUsm setting.
        /// </summary>
        AES = 2,
        None = NONE,
        AES128 = AES,
    }
}
