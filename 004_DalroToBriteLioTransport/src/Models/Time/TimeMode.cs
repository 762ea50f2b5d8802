namespace DalroTo.BriteLio.Transport.Models.Time
{
    /// <summary>
    /// Time mode to set time
    /// </summary>
    public enum TimeMode
    {
        /// <summary>
        /// Has no effect
        /// </summary>
        None = 0,

        /// <summary>
        /// Time is synchronized via NTP
        /// </summary>
        Ntp = 1,

        /// <summary>
        /// Time is manually set
        /// </summary>
        Manual = 2
    }
}
