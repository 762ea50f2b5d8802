using System;
using System.Globalization;
using dalralia.login.common;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace dalralia.login.win
{
    /// <summary>
    /// Keeps the tokens under the registry key and value names that Configuration gives (Mono keeps
    /// that key in files under the user's home). Times are kept in UTC, the clock Refresh compares
    /// them with.
    /// </summary>
    internal class RegistryTokenCacheHelper : ITokenCacheHelper
    {
        private readonly Configuration configuration_;

        public RegistryTokenCacheHelper(Configuration configuration)
        {
            configuration_ = configuration;
        }

        private string Get(string name) => Registry.GetValue(configuration_.RegistryPath, name, null) as string;

        // Logout persists null, which is kept as an empty value: no token.
        private void Set(string name, string value) => Registry.SetValue(configuration_.RegistryPath, name, value ?? string.Empty);

        public string GetAccessToken() => Get(configuration_.RegistryAccessTokenName);

        public string GetRefreshToken() => Get(configuration_.RegistryRefreshTokenName);

        public DateTime GetAcquisitionTime() =>
            DateTime.TryParse(Get(configuration_.RegistryAcquiredOnKeyName), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var acquiredOn) ? acquiredOn : DateTime.MinValue;

        public void PersistAccessToken(string accessToken) => Set(configuration_.RegistryAccessTokenName, accessToken);

        public void PersistRefreshToken(string refreshToken) => Set(configuration_.RegistryRefreshTokenName, refreshToken);

        public void PersistExpirationTime(DateTime expiresOn) => Set(configuration_.RegistryExpiresOnKeyName, expiresOn.ToUniversalTime().ToString("o"));

        public void PersistAcquisitionTime(DateTime acquiredOn) => Set(configuration_.RegistryAcquiredOnKeyName, acquiredOn.ToUniversalTime().ToString("o"));

        public void PersistMe(Me me) => Set("Me", JsonConvert.SerializeObject(me));
    }
}
