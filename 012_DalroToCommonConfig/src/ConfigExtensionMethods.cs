/*
 * Typed helpers: Load casts a config service's result to T or yields default(T); GetDefault gives
 * a type's zero value or null.
 */
namespace DalroTo.Common.Config
{
    public static class ConfigExtensionMethods
    {
        public static T Load< T >( this IConfigService svc, string key) =>
            svc.TryLoad(typeof(T), key, out var o)
                ? (T) o
                : default(T);

        public static object GetDefault(this System.Type t) =>
            t.IsValueType
                ? System.Activator.CreateInstance(t)
                : null;
    }
}
