/*
 * Settings the login code reads: the client's identity and sign-in authority, how the browser is
 * chosen and whether it closes on success, where the WebView runtime and the browser log are, and
 * how long to wait.
 */
using System;

namespace dalralia.login.common
{
    public interface IConfiguration
    {
        string ClientId { get; }
        string ClientSecret { get; }
        string PairingMode { get; }
        string Scopes { get; }
        string Authority { get; }
        string HardwareId { get; }
        string AuthSocialOverride { get; }
        BrowserLoginMode BrowserMode { get; }
        string ExternalBrowserOverride { get; }
        bool AutoCloseOnSuccess { get; }
        string WebViewRuntimeDirectory { get; }
        string InternalBrowserLogFile { get; }
        TimeSpan PollingTimeout { get; }
        TimeSpan InternalBrowserConnectToParentTimeout { get; }
        TimeSpan InternalBrowserFinalizationTimeout { get; }
    }
}
