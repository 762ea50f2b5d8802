#region using

using System.IO;

#endregion

namespace DalroTo.BriteLio.Config.File.Reader
{
    /// <summary>
    /// Reads from a TextReader supplied by the caller instead of opening a file itself.
    /// </summary>
    public interface ITextReader
    {
        /// <summary>
        ///     Read until socket error!
        /// </summary>
        /// <param name="rdr">Stream reader object</param>
        void Load(TextReader rdr);
    }
}
