namespace BriteLio.Common
{
    public static class Global
    {
        /// <summary>
        /// A mutable static field shared process-wide; it defaults to DalroTo, the zero value.
        /// </summary>
        public static Theme THEME;
    }

    public enum Theme
    {
        DalroTo,
        Dalrotia,
        Fennovio,
        Ezeep = Dalrotia
    }
}
