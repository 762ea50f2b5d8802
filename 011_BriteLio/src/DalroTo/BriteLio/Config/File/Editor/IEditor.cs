namespace DalroTo.BriteLio.Config.File.Editor
{
    /// <summary>
    ///     Each implementation of this interface takes care of accessing a specific configuration file.
    /// </summary>
    /// <typeparam name="TData"></typeparam>
    public interface IEditor<TData>
    {
        /// <summary>
        /// Load returns data built from the text, and Save returns the new text built from the
        /// data.
        /// </summary>
        TData Load(string text, TData data);

        string Save(string text, TData data);
    }
}
