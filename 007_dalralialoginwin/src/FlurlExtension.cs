/*
 * Adds a User-Agent header to a Flurl request, made of this assembly's name, a slash and its
 * four-part version number.
 */
using System.Reflection;
using Flurl.Http;

namespace dalralia.login.win
{
    public static class FlurlExtension
    {
        private static string AssemblyName => Assembly.GetAssembly(typeof(FlurlExtension)).GetName().Name;
        private static string AssemblyVersion => Assembly.GetAssembly(typeof(FlurlExtension)).GetName().Version.ToString(4);

        public static IFlurlRequest WithDefaultUserAgent(this IFlurlRequest req) => req.WithHeader("User-Agent", AssemblyName + "/" + AssemblyVersion);
    }
}
