/*
 * Reads or writes a typed value through a config source; fallback marks which lookup pass is
 * running.
 */
namespace DalroTo.Common.Config
{
    public interface IConfigHandler
    {
        bool TryLoad(IConfigSource s, System.Type type, string key, bool fallback, out object value);
        bool TrySave(IConfigSource s, System.Type type, string key, bool fallback, object value);
    }
}
