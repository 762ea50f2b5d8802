/*
 * Fills the implementing object's state from a TextReader that the caller supplies.
 */
using System.IO;

namespace BriteLio.Config.File.Reader
{
	public interface ITextReader
	{
		void Load(TextReader rdr);
	}
}
