namespace NDesk.Options
{
    /// <summary>
    /// The NDesk option parser, served as Mono.Options with the same API.
    /// </summary>
    public class OptionSet : Mono.Options.OptionSet
    {
    }
}
