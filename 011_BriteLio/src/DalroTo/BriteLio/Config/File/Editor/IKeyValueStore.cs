/*
 * Named string values: GetValue reports through its bool whether a value was found, SetValue
 * writes one, and GetValueNames lists the names.
 */
namespace DalroTo.BriteLio.Config.File.Editor
{
    public interface IKeyValueStore
    {
        bool GetValue(string name, out string value);

        void SetValue(string name, string value);

        string[] GetValueNames();
    }
}
