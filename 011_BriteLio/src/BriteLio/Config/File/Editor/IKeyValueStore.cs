/*
 * Gets, sets and lists string values by name, with GetValue's bool reporting whether the lookup
 * succeeded.
 */
namespace BriteLio.Config.File.Editor
{
	public interface IKeyValueStore
	{
		bool GetValue(string name, out string value);
		void SetValue(string name, string value);
		string[] GetValueNames();
	}
}
