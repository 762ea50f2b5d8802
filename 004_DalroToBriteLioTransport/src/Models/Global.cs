/*
 * A mutable static field holds the process-wide theme, defaulting to Dalroto.
 */
namespace DalroTo.BriteLio.Transport.Models
{
    public static class Global
    {
        public static Theme Theme = Theme.Dalroto;
    }

    public enum Theme
    {
        Dalroto,
        Ezeep
    }
}
