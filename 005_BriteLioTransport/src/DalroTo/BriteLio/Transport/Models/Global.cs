namespace DalroTo.BriteLio.Transport.Models
{
    /// <summary>
    /// Global variables live here.
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// The theme of the application.
        /// </summary>
        public static Theme Theme;
    }
    /// <summary>
    /// Holds the different themes available for the application.
    /// </summary>
    public enum Theme
    {
        /// <summary>
        /// The default theme of the application.
        /// </summary>
        Dalroto,
        /// <summary>
        /// Ezeep is the alternative to the default Dalroto; since the field is never assigned, it
        /// keeps the default value Dalroto (0) until set.
        /// </summary>
        Ezeep
    }
}
