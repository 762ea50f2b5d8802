namespace BriteLio.Transport.Models.Network
{
    /// <summary>
    /// IP Configuration mode.
    /// </summary>
    public enum IPConfigMode
    {
        /// <summary>
        /// Explicit
        /// </summary>
        Explicit = 0,

        /// <summary>
        /// Dynamic ip assignment
        /// </summary>
        DhcpIpOnly = 1,

        /// <summary>
        /// Dynamic ip and dns assignment
        /// </summary>
        DhcpIpAndDns = 2,
        ManualStatic = Explicit
    }
}
