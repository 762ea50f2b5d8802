/*
 * Tests DalrotiaIdentityHandler in process with a Configuration subclass and a token cache that
 * lives in memory. The configuration points at the sign-in server on port 18300 and forces an
 * external browser command. It joins the "SignIn" collection, so the shared fixture keeps that
 * server running. Each handler reads and writes the cache it is given, so a later handler sees
 * what an earlier one stored.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using dalralia.login.common;
using dalralia.login.win;
using Xunit;

namespace LoginTool.Tests
{
    /// <summary>
    /// The token cache and retry rules of DalrotiaIdentityHandler, with the program's Configuration
    /// pointed at the sign-in stand-in and the tokens kept in memory.
    /// </summary>
    [Collection("SignIn")]
    public class TokenRulesTests
    {
        private class StandInConfiguration : Configuration
        {
            /// <summary>
            /// The default command runs CloudStandIns.exe with "open %1". A test can replace it to
            /// make the browser launch fail.
            /// </summary>
            public string Browser = SignInFixture.Browser;
            public override string Authority => "http://127.0.0.1:18300";
            public override BrowserLoginMode BrowserMode => BrowserLoginMode.ForceExternal;
            public override string ExternalBrowserOverride => Browser;
            public override string HardwareId => "test-host";
        }

        /// <summary>
        /// Only the access token, refresh token and acquisition time are kept. Expiration and the
        /// Me profile are dropped.
        /// </summary>
        private class MemoryTokenCache : ITokenCacheHelper
        {
            public string AccessToken, RefreshToken;
            public DateTime AcquiredOn;
            public string GetAccessToken() => AccessToken;
            public string GetRefreshToken() => RefreshToken;
            public DateTime GetAcquisitionTime() => AcquiredOn;
            public void PersistAccessToken(string accessToken) => AccessToken = accessToken;
            public void PersistRefreshToken(string refreshToken) => RefreshToken = refreshToken;
            public void PersistExpirationTime(DateTime expiresOn) { }
            /// <summary>
            /// Acquisition time is stored as UTC so that it compares with DateTime.UtcNow in the
            /// tests.
            /// </summary>
            public void PersistAcquisitionTime(DateTime acquiredOn) => AcquiredOn = acquiredOn.ToUniversalTime();
            public void PersistMe(Me me) { }
        }

        /// <summary>
        /// A new handler is built on whichever cache is passed in. The null and false arguments are
        /// passed through as they are.
        /// </summary>
        private static DalrotiaIdentityHandler Handler(MemoryTokenCache cache, StandInConfiguration configuration = null) =>
            new DalrotiaIdentityHandler(configuration ?? new StandInConfiguration(), cache, null, false);

        [Fact]
        public async Task TokensOlderThanFiveMinutesAreRefreshedWithTheRefreshToken()
        {
            var cache = new MemoryTokenCache();
            Assert.True(await Handler(cache).Login());
            var (access, refresh) = (cache.AccessToken, cache.RefreshToken);
            // Backdating by six minutes puts the tokens past the five-minute age in the test name.
            cache.AcquiredOn = DateTime.UtcNow.AddMinutes(-6);

            // A fresh handler on the same cache must refresh, replacing both the access and the
            // refresh token.
            Assert.True(await Handler(cache).Refresh());
            Assert.NotEqual(access, cache.AccessToken);
            Assert.NotEqual(refresh, cache.RefreshToken);
        }

        [Fact]
        public async Task RefusedRefreshTokenKeepsTheStoredTokens()
        {
            // The server does not know the refresh token "unknown", so it refuses the refresh.
            var cache = new MemoryTokenCache { AccessToken = "old", RefreshToken = "unknown", AcquiredOn = DateTime.UtcNow.AddHours(-1) };
            Assert.False(await Handler(cache).Refresh());
            Assert.Equal("old", cache.AccessToken);
            Assert.Equal("unknown", cache.RefreshToken);
        }

        [Fact]
        public async Task BrowserThatDoesNotStartIsTriedFiveTimesThenLoginFails()
        {
            var cache = new MemoryTokenCache();
            var watch = Stopwatch.StartNew();
            // A browser path that does not exist makes each launch attempt fail.
            Assert.False(await Handler(cache, new StandInConfiguration { Browser = "/nonexistent/browser %1" }).Login());
            // At least 4 s must pass, which shows the handler waits between its attempts instead
            // of giving up at once.
            Assert.True(watch.Elapsed >= TimeSpan.FromSeconds(4), watch.Elapsed.ToString());
            // After the failed login, nothing has been stored.
            Assert.Null(cache.AccessToken);
        }
    }
}
