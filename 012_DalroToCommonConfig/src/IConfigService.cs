/*
 * Loads or saves a config value by type and key.
 */
namespace DalroTo.Common.Config
{
    public interface IConfigService
    {
        bool TryLoad(System.Type type, string key, out object value);

        bool TrySave(System.Type type, string key, object value);
    }
}
