namespace BriteLio.Transport.Models.Service
{
    /// <summary>
    /// Two sided configuration connection status
    /// </summary>
    public enum CsConnectionStatus
    {
        /// <summary>
        /// not connected
        /// </summary>
        DOWN,
        /// <summary>
        /// connected
        /// </summary>
        UP,
        /// <summary>
        /// was connected
        /// </summary>
        DISCONNECTED,
        /// <summary>
        /// now connected
        /// </summary>
        CONNECTED,
        Down = DOWN,
        Up = UP,
        Disconnected = DISCONNECTED,
        Connected = CONNECTED
    }
}
