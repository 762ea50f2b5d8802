/*
 * Holds the settings for the Windows login: where tokens and options live in the registry, the
 * OAuth client values and endpoint, the polling and integrated-browser timeouts, and the browser
 * options. RegistryPath picks the registry hive from UseServiceRegistry. The virtual members let a
 * derived type supply other client values and browser settings. The browser-related properties
 * have no initializer, so here they read as null, false or the enum's default value.
 */
using System;
using dalralia.login.common;

namespace dalralia.login.win
{
    class Configuration : IConfiguration
    {
        public bool UseServiceRegistry { get; set; }
        public string AlternativeClientId { get; set; } = string.Empty;
        public bool UseIntegratedWindowsAuth { get; set; }
        public string RegistrySubPath => @"SOFTWARE\dalrotia\Auth";
        /// <summary>
        /// With UseServiceRegistry true this gives HKEY_LOCAL_MACHINE\SOFTWARE\dalrotia\Auth,
        /// otherwise HKEY_CURRENT_USER\SOFTWARE\dalrotia\Auth, so the hive is re-evaluated on every
        /// read.
        /// </summary>
        public string RegistryPath => $"{(UseServiceRegistry ? "HKEY_LOCAL_MACHINE" : "HKEY_CURRENT_USER")}\\{RegistrySubPath}";
        public string RegistryAccessTokenName { get; } = "AccessToken";
        public string RegistryRefreshTokenName { get; } = "RefreshToken";
        public string RegistryExpiresOnKeyName { get; } = "ExpiresOn";
        public string RegistryAcquiredOnKeyName { get; } = "AcquiredOn";
        public string RegistryTokenCacheName { get; } = "TokenCache";
        public string RegistryBaseUrlKeyName { get; } = "BaseUrl";
        public string RegistryClientIdKeyName { get; } = "ClientId";
        public string RegistryPairingModeKeyName { get; } = "PairingMode";
        public string RegistryClientSecretKeyName { get; } = "ClientSecret";
        public string RegistryScopesKeyName { get; } = "RequestScopes";

        public virtual string ClientId { get; } = "YOUR_CLIENT_ID";
        public virtual string PairingMode { get; } = "user";
        public virtual string ClientSecret { get; } = string.Empty;
        public virtual string Scopes { get; } = "printing accounts";
        public virtual string LogoutUrl { get; } = "https://login.microsoftonline.com/common/oauth2/logout";
        public virtual string Authority { get; } = "https://auth.example";

        /// <summary>
        /// Upper bound for the pairing-code polling loop in Login. It is not virtual, so a derived
        /// configuration cannot change it.
        /// </summary>
        public TimeSpan PollingTimeout { get; } = TimeSpan.FromMinutes(10);
        /// <summary>
        /// Used by the pipe endpoint: first how long to wait for the UI process to connect, then
        /// how long to wait for it to fetch all its data.
        /// </summary>
        public virtual TimeSpan InternalBrowserConnectToParentTimeout { get; } = TimeSpan.FromSeconds(15);
        public virtual TimeSpan InternalBrowserFinalizationTimeout { get; } = TimeSpan.FromSeconds(15);

        public static string Tenant { get; } = "common";

        public string RedirectUri => "msalYOUR_APPLICATION_ID://auth";

        /// <summary>
        /// No initializer: unless overridden these are null, false or the enum's default, and Login
        /// and the browser launchers read them as such.
        /// </summary>
        public virtual string HardwareId { get; }
        public virtual BrowserLoginMode BrowserMode { get; }
        public virtual string AuthSocialOverride { get; }
        public virtual string ExternalBrowserOverride { get; }
        public virtual bool AutoCloseOnSuccess { get; }
        public virtual string WebViewRuntimeDirectory { get; }
        public virtual string InternalBrowserLogFile { get; }
    }
}
