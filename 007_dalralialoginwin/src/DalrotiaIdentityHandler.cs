/*
 * Signs a user in against an OAuth authorization server and keeps the resulting tokens in the
 * token cache helper. Login first tries Refresh. If that fails, it requests a pairing, opens the
 * returned authorization URL in an integrated or external browser, and polls the token endpoint
 * with the pairing code until it gets OK or PollingTimeout passes. A successful token response
 * stores the access and refresh tokens with their acquisition and expiry times, and Login then
 * stores the /auth/me/ user info. Refresh is serialized across processes by a per-user named
 * semaphore. When printAccessTokenFlag is set, each access token obtained is written to standard
 * output as JSON.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using dalralia.login.common;
using dalralia.login.win.Ipc;
using Flurl;
using Flurl.Http;
using Newtonsoft.Json;
using Serilog;

namespace dalralia.login.win
{
    public class DalrotiaIdentityHandler : IIdentityHandler
    {
        private readonly IConfiguration configuration_;
        private readonly ITokenCacheHelper tokenCacheHelper_;
        private readonly IAdditionalLoginParameters additionalLoginParams_;
        private readonly bool printAccessTokenFlag_;

        /// <summary>
        /// Native metrics query used only by IsRemoteSession.
        /// </summary>
        [DllImport("user32.dll")]
        static extern int GetSystemMetrics(SystemMetric smIndex);

        public DalrotiaIdentityHandler(
            IConfiguration configuration,
            ITokenCacheHelper tokenCacheHelper,
            IAdditionalLoginParameters additionalParams,
            bool printAccessTokenFlag)
        {
            configuration_ = configuration;
            tokenCacheHelper_ = tokenCacheHelper;
            additionalLoginParams_ = additionalParams;
            printAccessTokenFlag_ = printAccessTokenFlag;
        }

        /// <summary>
        /// Returns true when recently acquired tokens are reused, or when a refresh answered OK and
        /// carried an access_token that was persisted. Returns false when no refresh token is
        /// stored, on any other status, or on any exception, which is logged.
        /// </summary>
        public async Task<bool> Refresh()
        {
            if (!string.IsNullOrWhiteSpace(tokenCacheHelper_.GetRefreshToken()))
            {
                // The name sits in the Global namespace so every session of the same user shares
                // it. If the SID and the UPN are both null, the name becomes
                // Global\-dalrotiaTokenSync and all users share it.
                var semaphoreName = @"Global\" + (CurrentUserSid() ?? additionalLoginParams_?.UserPrincipalName) + "-dalrotiaTokenSync";
                try
                {
                    // Opens the existing named semaphore or creates it with a single slot, so at
                    // most one process at a time refreshes for this user.
                    var protector = new Semaphore(1, 1, semaphoreName);

                    // this blocks for some time until we have our exclusive right
                    protector.WaitOne(TimeSpan.FromMinutes(5));
                    Log.Information("Acquired semaphore {ipcObjectName}", semaphoreName);

                    var accessToken = tokenCacheHelper_.GetAccessToken();
                    // This check runs after the lock is taken so that a process that waited behind
                    // another one reuses the tokens that process just stored instead of refreshing
                    // again.
                    if (!string.IsNullOrWhiteSpace(accessToken) && WasTokenRefreshedRecently())
                    {
                        Log.Information("Omitting refresh request, because tokens were refreshed recently.");
                        PrintAccessToken(accessToken);
                        protector.Release();
                        protector.Dispose();
                        return true;
                    }
                    try
                    {
                        // The AfterCall handler overwrites this captured local with the real
                        // response status. It stays NoContent only if no response message arrived.
                        var statusCode = HttpStatusCode.NoContent;

                        // Basic auth uses the client id with an empty secret, and the body is
                        // multipart form data with grant_type refresh_token.
                        var response = await (configuration_.Authority + "/oauth/access_token/")
                            .ConfigureRequest(c =>
                            {
                                c.AfterCall += call =>
                                {
                                    statusCode = call.HttpResponseMessage?.StatusCode ?? HttpStatusCode.NoContent;
                                };
                            })
                            .WithBasicAuth(configuration_.ClientId, string.Empty)
                            .PostMultipartAsync(e =>
                            {
                                e.AddString("grant_type", "refresh_token")
                                    .AddString("scope", configuration_.Scopes)
                                    .AddString("refresh_token", tokenCacheHelper_.GetRefreshToken());
                            })
                            .ReceiveJson() as IDictionary<string, object>;

                        // Only 200 counts as success: a 2xx response with any other status that
                        // still parses falls through to return false.
                        if (statusCode == HttpStatusCode.OK)
                        {
                            PrintAccessToken(response);
                            return PersistTokensFromResponse(response);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "Error while refreshing token(s)");
                    }
                    finally
                    {
                        // Runs on success, failure and exceptions alike. The early return above
                        // releases the semaphore itself because it lies outside this try.
                        protector.Release();
                        protector.Dispose();
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, "Error while acquiring semaphore.");
                }
            }

            return false;
        }

        /// <summary>
        /// Null where the platform has no user SIDs (Mono throws NotImplementedException).
        /// </summary>
        private static string CurrentUserSid()
        {
            try
            {
                return WindowsIdentity.GetCurrent().User?.Value;
            }
            catch (NotImplementedException)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the serialized AccessTokenDto on one line, and only when printing is enabled and
        /// the token is not blank.
        /// </summary>
        void PrintAccessToken(string access_token)
        {
            if (printAccessTokenFlag_ && !string.IsNullOrWhiteSpace(access_token))
            {
                Console.WriteLine(JsonConvert.SerializeObject(new AccessTokenDto<string>(access_token), Formatting.None));
            }
        }

        /// <summary>
        /// A missing access_token key, or a value that is not a string (which as turns into null),
        /// prints nothing.
        /// </summary>
        void PrintAccessToken(IDictionary<string, object> response)
        {
            if (response != null &&
                response.TryGetValue("access_token", out var at))
            {
                PrintAccessToken(at as string);
            }
        }

        private bool WasTokenRefreshedRecently()
        {
            // The stored acquisition time comes from DateTime.Now, so it is converted to UTC
            // before the comparison. Example: acquired 180 s ago, 180 s < 300 s, so the tokens
            // count as recent.
            return DateTime.UtcNow - tokenCacheHelper_.GetAcquisitionTime().ToUniversalTime() < TimeSpan.FromSeconds(5 * 60); // 5 min.
        }

        /// <summary>
        /// A nonzero SM_REMOTESESSION means a remote desktop session. In Auto mode Login uses this
        /// to choose the integrated browser.
        /// </summary>
        internal bool IsRemoteSession()
        {
            return GetSystemMetrics(SystemMetric.SM_REMOTESESSION) != 0;
        }

        /// <summary>
        /// Creates a pipe endpoint with a fresh handle, then starts the UI executable from this
        /// assembly's directory with the arguments: handle "logfile". It waits for the UI to
        /// connect and fetch its data. On success it returns the process. On timeout it kills the
        /// process and returns null.
        /// </summary>
        private async Task<Process?> StartInternalBrowser(string url)
        {
            var endpoint = LoginHandlerEndpointProvider.CreateEndpoint(configuration_.WebViewRuntimeDirectory, url);
            var startInfo = new ProcessStartInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/dalralia.login.win.ui.exe", endpoint.Handle + " \"" + configuration_.InternalBrowserLogFile + "\"")
            {
                UseShellExecute = false
            };

            var process = Process.Start(startInfo);
            Log.Information("Browser integrated mode: Launching: {Process} {Params}", process?.StartInfo?.FileName, startInfo.Arguments);

            var result = await endpoint.WaitForClientFinished(configuration_.InternalBrowserConnectToParentTimeout, configuration_.InternalBrowserFinalizationTimeout);
            if (!result)
            {
                Log.Fatal("Internal browser process did not start or retrieve data in a timely manner.");
                try { process?.Kill(); } catch { /*ignored*/ }
                return null;
            }

            return process;
        }

        private Process? StartExternalOrDefaultBrowser(string url)
        {
            // The override is used only in ForceExternal mode. Every other case hands the URL
            // straight to Process.Start.
            if (configuration_.BrowserMode == BrowserLoginMode.ForceExternal && configuration_.ExternalBrowserOverride != null)
            {
                var execParam = Environment.ExpandEnvironmentVariables(configuration_.ExternalBrowserOverride);

                // making this nice for 'acroread "/s /n /t %1 %2 %3 %4"':
                // yield [(\"|')filename(\"|')] [additonalParams]
                var splitValue = new Regex(@"(""[^""]*""|[^ ""]+)(.*)").Match(execParam).Groups.Cast<Group>().Skip(1).ToList(); // 0 is the full string, so we skip it

                var executableFileName = execParam;
                var commandLineArguments = string.Empty;

                if (splitValue.Any())
                {
                    executableFileName = splitValue.First().Value.Replace("\"", ""); // remove this in case it was acroread "%1" %2..
                    commandLineArguments = splitValue.Skip(1).First().Value.Trim();
                }

                // if not set, expect %1 und append it.
                if (!commandLineArguments.Contains("%1"))
                {
                    // Example: an empty argument string becomes %1, and -new becomes -new %1, so
                    // the URL is always passed.
                    commandLineArguments = (commandLineArguments + " %1").Trim();
                }

                // Every %1 in the arguments is replaced by the authorization URL.
                var process = Process.Start(executableFileName, commandLineArguments.Replace("%1", url));
                Log.Information("Browser external mode: Launching: {}", executableFileName);
                return process;
            }
            else
            {
                return Process.Start(url);
            }
        }

        /// <summary>
        /// Returns true after a successful refresh, or when the new tokens and the user info (or
        /// device mode) were stored. Any exception, including the polling timeout, is logged and
        /// gives false.
        /// </summary>
        public async Task<bool> Login()
        {
            if (await Refresh())
            {
                Log.Information("Token(s) have been refreshed. To force a new login, you need to logout first!");
                return true;
            }

            bool internalBrowser = false;
            Process? browser = null;

            try
            {
                // Requests a pairing with the client id and secret, sending the pairing mode and
                // hardware id. The dynamic result must carry auth_url and pairing_code.
                dynamic response = await (configuration_.Authority + "/oauth/pair/")
                    .WithBasicAuth(configuration_.ClientId, configuration_.ClientSecret)
                    .WithDefaultUserAgent()
                    .PostMultipartAsync(e =>
                    {
                        e.AddString("mode", configuration_.PairingMode)
                            .AddString("hardware_id", configuration_.HardwareId);
                    })
                    .ReceiveJson();
                var ret = response;

                // Sets prompt to select_account unless a social override is set, in which case it
                // is None, and adds login_hint from the UPN and social from the override.
                // ToString(true) encodes spaces as plus signs.
                string fixedUrl = ((string)ret.auth_url)
                    .SetQueryParam("prompt", string.IsNullOrWhiteSpace(configuration_.AuthSocialOverride) ? "select_account" : "None", false, Flurl.NullValueHandling.Ignore)
                    .SetQueryParam("login_hint", additionalLoginParams_?.UserPrincipalName ?? "", false, Flurl.NullValueHandling.Ignore)
                    .SetQueryParam("social", configuration_.AuthSocialOverride ?? "", false, Flurl.NullValueHandling.Ignore)
                    .ToString(true);

                Log.Information("~> Fixed URL: fixedUrl: {fixedUrl}", fixedUrl);

                // Only exceptions cause another attempt, one second apart. The fifth failing
                // attempt rethrows to the outer catch.
                var maxBrowserTries = 5;
                for (int i = 0; i < maxBrowserTries; i++)
                {
                    try
                    {
                        // The && binds before the ||: the integrated browser is used for Auto mode
                        // in a remote session, or always for ForceIntegrated.
                        if ((configuration_.BrowserMode == BrowserLoginMode.Auto && IsRemoteSession() || configuration_.BrowserMode == BrowserLoginMode.ForceIntegrated))
                        {
                            internalBrowser = true;
                            browser = await StartInternalBrowser(fixedUrl);

                            // The integrated browser is accepted if it is still running or exited
                            // with code 0. Otherwise the same attempt falls through to the
                            // external launcher.
                            if (browser != null)
                            {
                                if (!browser.HasExited)
                                {
                                    break;
                                }
                                else if (browser.HasExited && browser.ExitCode == 0)
                                {
                                    // we're fine.
                                    break;
                                }
                            }

                            Log.Warning("Internal browser call was unsuccessful. Trying fallback...");
                        }

                        browser = StartExternalOrDefaultBrowser(fixedUrl);
                        break;
                    }
                    catch (Exception e)
                    {
                        Log.Information(e, "Could not launch browser process: {Exception} (Try {TryNo})", e, i);
                        if (i == maxBrowserTries - 1)
                        {
                            throw e;
                        }

                        // re-try after delay. 
                        Thread.Sleep(TimeSpan.FromSeconds(1));
                    }
                }

                // The deadline uses local time. Throwing here ends Login with false through the
                // outer catch.
                var timeout = DateTime.Now + configuration_.PollingTimeout;

                while (true)
                {
                    if (DateTime.Now >= timeout)
                    {
                        throw new TimeoutException("polling for access token timed out");
                    }

                    if (internalBrowser)
                    {
                        // A nonzero exit of the integrated browser switches to the external
                        // browser once, because internalBrowser is cleared.
                        if (browser?.HasExited == true && browser.ExitCode != 0)
                        {
                            Log.Warning("Internal browser process exited with an error code. Starting external browser as fallback.");
                            internalBrowser = false;
                            browser = StartExternalOrDefaultBrowser(fixedUrl);
                        }
                    }

                    var statusCode = HttpStatusCode.NoContent;
                    response = await (configuration_.Authority + "/oauth/access_token/")
                        .ConfigureRequest(c =>
                        {
                            c.AfterCall += call =>
                            {
                                statusCode = call.HttpResponseMessage?.StatusCode ?? HttpStatusCode.NoContent;
                            };
                        })
                        .WithDefaultUserAgent()
                        .WithBasicAuth(configuration_.ClientId, configuration_.ClientSecret)
                        .PostMultipartAsync(e =>
                        {
                            e.AddString("grant_type", "pairing_code")
                             .AddString("scope", configuration_.Scopes)
                             .AddString("pairing_code", ((string)ret.pairing_code));
                        })
                        .ReceiveJson();

                    // 202 means the user has not finished in the browser, so it waits 750 ms. 200
                    // ends polling. Any other status that does not throw repeats at once.
                    if (statusCode == HttpStatusCode.Accepted)
                    {
                        Log.Information("Waiting for user to login in browser process. Time remaining: {TimeRemaining}", timeout - DateTime.Now);
                        Thread.Sleep(TimeSpan.FromMilliseconds(750));
                    }
                    else if (statusCode == HttpStatusCode.OK)
                    {
                        break;
                    }
                }

                // Closes the integrated browser on success only when AutoCloseOnSuccess is set and
                // the process is still running.
                if (internalBrowser && browser != null && configuration_.AutoCloseOnSuccess && !browser.HasExited)
                {
                    try
                    {
                        browser.CloseMainWindow();
                    }
                    catch (Exception e)
                    {
                        Log.Warning(e, "Could not close (internal) browser process: {Error}", e);
                    }
                }

                // response now holds the token response. The dynamic JSON object from Flurl also
                // implements IDictionary<string, object>, which is what the persist step expects.
                var respAsDict = response as IDictionary<string, object>;
                PrintAccessToken(respAsDict);
                var retVal = PersistTokensFromResponse(respAsDict);
                if (retVal)
                {
                    // WhoAmI sends the stored access token, so it must run only after the tokens
                    // were persisted.
                    retVal = await GetAndPersistWhoIAm();
                }

                return retVal;
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while getting token(s)");
            }

            return false;
        }

        /// <summary>
        /// Sends GET /auth/me/ with the cached access token as bearer. Exceptions propagate to the
        /// caller.
        /// </summary>
        public async Task<Me> WhoAmI()
        {
            HttpStatusCode statusCode = HttpStatusCode.NoContent;

            var me = await (configuration_.Authority + "/auth/me/")
                .ConfigureRequest(c =>
                {
                    c.AfterCall += call =>
                    {
                        statusCode = call.HttpResponseMessage?.StatusCode ?? HttpStatusCode.NoContent;
                    };
                })
                .WithDefaultUserAgent()
                .WithOAuthBearerToken(tokenCacheHelper_.GetAccessToken())
                .GetJsonAsync<Me>();

            return me;
        }

        private async Task<bool> GetAndPersistWhoIAm()
        {
            try
            {
                tokenCacheHelper_.PersistMe(await WhoAmI());
            }
            catch (Exception e)
            {
                Log.Warning(e, "Error while getting user information. Could not persist Me. This is expected when PairingMode == device (PairingMode is set to: {PairingMode}).", configuration_.PairingMode);
                // A failure still counts as success in device pairing mode.
                return configuration_.PairingMode == "device";
            }

            return true;
        }

        /// <summary>
        /// Needs an access_token key. refresh_token and expires_in are then read by indexer, so a
        /// missing key throws. Expiry is one second early: expires_in 3600 acquired at 12:00:00
        /// gives 12:59:59, in local time.
        /// </summary>
        private bool PersistTokensFromResponse(IDictionary<string, object> response)
        {
            _ = response ?? throw new NullReferenceException(nameof(response));

            Log.Information("Persisting new token(s)...");

            if (response.ContainsKey("access_token"))
            {
                tokenCacheHelper_.PersistAccessToken(response["access_token"] as string);
                tokenCacheHelper_.PersistRefreshToken(response["refresh_token"] as string);
                var acquiredOn = DateTime.Now;
                var expiresOn = acquiredOn + TimeSpan.FromSeconds(Convert.ToInt32(response["expires_in"]) - 1);
                tokenCacheHelper_.PersistExpirationTime(expiresOn);
                tokenCacheHelper_.PersistAcquisitionTime(acquiredOn);
                Log.Information("ExpiresOn: {ExpiresOn}, acquired on {now}", expiresOn, acquiredOn);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Integrated Windows authentication is not supported here, so this always returns false.
        /// </summary>
        public Task<bool> LoginViaIntegratedWindowsAuthentication()
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Clears only the local tokens by storing null. No server call is made, and the expiry,
        /// acquisition time and stored user info stay as they were.
        /// </summary>
        public Task<bool> Logout()
        {
            tokenCacheHelper_.PersistAccessToken(null);
            tokenCacheHelper_.PersistRefreshToken(null);
            return Task.FromResult(true);
        }
    }
}
