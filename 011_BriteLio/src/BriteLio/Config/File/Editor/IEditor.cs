/*
 * Converts between config text and TData: Load reads text into data, and Save writes data into
 * text.
 */
namespace BriteLio.Config.File.Editor
{
	public interface IEditor<TData>
	{
		TData Load(string text, TData data);

		string Save(string text, TData data);
	}
}
