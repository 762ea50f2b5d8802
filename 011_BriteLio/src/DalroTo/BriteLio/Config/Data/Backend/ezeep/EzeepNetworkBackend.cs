/*
 * Drives the ezeep command-line tool through the host shell and turns its failures into
 * CommandException errors keyed for display. Each public operation goes through Execute, which
 * serializes calls with a static one-slot semaphore, runs the ezeep command, and passes the error
 * text to HandleError on a nonzero exit code. PollToken and Publish then poll files written by the
 * tool. WaitForRefreshToken reads the client token file until a refresh token appears or the
 * timeout passes. WaitForTpUid rereads the ezeep config JSON until it carries a Tpuid.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Threading;
using DalroTo.BriteLio.Common.Extensions;
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.Ezeep;
using Newtonsoft.Json;

namespace DalroTo.BriteLio.Config.Data.Backend.ezeep
{
    public class EzeepNetworkBackend : INetworkEzeepBackend
    {
        private readonly ISettings _settings;
        private readonly ILogHandler _logHandler;
        private readonly IHost _host;
        private readonly IFileSystem _filesystem;
        private readonly TimeSpan _timeout;
        /// <summary>
        /// Static, so at most one holder of the slot exists across every instance in the process,
        /// not just per object.
        /// </summary>
        private static readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Substrings that HandleError looks for in the tool's error output; they must match that
        /// text exactly to be recognised.
        /// </summary>
        internal static class Error
        {
            public static readonly string pythonNetworkError1 = "[Errno 101] Network is unreachable";
            public static readonly string pythonNetworkError2 = "[Errno 11001] getaddrinfo failed";
            public static readonly string pythonNetworkError3 = "[Errno -2] Name or service not known";
            public static readonly string pythonNetworkErrorCustom = "Connection error";
            public static readonly string invalidPairing = "invalid_pairing";
            public static readonly string invalidMethod = "no suitable method found";
            public static readonly string getLinkFailed = "get_link failed";
            public static readonly string noPairingCode = "call \"auth.get_link\" first";
            public static readonly string noRefreshToken = "no refresh token found.";
            public static readonly string noTokenReceived = "error: poll_token";
            public static readonly string noRefreshTokenReceived = "error: refresh_token";
            public static readonly string timeout = "Timeout";
            public static readonly string writeFile = "Could not write/find the config - ";
            public static readonly string noJson = "no json";
            public static readonly string noJsonSystem = "ValueError: No JSON object could be decoded";
            public static readonly string noJsonConfig = "could not convert configuration to json";
            public static readonly string createConnector = "could not create connector";
            public static readonly string updateConnector = "could not update connector";
            public static readonly string get_printers = "could not get printers";
            public static readonly string deleteToken = "could not delete/find token file";            
            public static readonly string tpuidExists = "Connector with id or tpuid already exists";
        }

        public EzeepNetworkBackend(ISettings settings, ILogService logService, IHost host, IFileSystem filesystem)
        {
            this._settings = settings;
            this._host = host;            
            this._filesystem = filesystem;
            this._logHandler = logService.GetHandler<EzeepNetworkBackend>(this);
            // One timeout bounds both the wait for the semaphore and the refresh-token polling
            // loop.
            this._timeout = TimeSpan.FromSeconds(this._settings.EzeepTokenPollingTimeoutSec);
        }

        /// <summary>
        /// Same as the other constructor, except that the timeout is passed in directly instead of
        /// being read from EzeepTokenPollingTimeoutSec.
        /// </summary>
        public EzeepNetworkBackend(ISettings settings, ILogService logService, IHost host, IFileSystem filesystem, TimeSpan timeout)
        {
            this._settings = settings;
            this._host = host;
            this._filesystem = filesystem;
            this._logHandler = logService.GetHandler<EzeepNetworkBackend>(this);
            this._timeout = timeout;
        }

        public void GetPairingCode()
        {
            this.Execute(EzeepMethods.GetLink);
        }

        public void SignOut()
        {
            this.Execute(EzeepMethods.SignOut);
        }

        public void Delete()
        {
            this.Execute(EzeepMethods.Delete);
        }

        /// <summary>
        /// Returns the config read back once the tool has written a Tpuid, or the last one read
        /// after about ten seconds. Returns null if a read throws. A failing publish command throws
        /// before any polling starts.
        /// </summary>
        public EzeepConfig Publish()
        {
            this.Execute(EzeepMethods.Publish);
            return this.WaitForTpUid(null);
        }

        public void PublishPrinters()
        {
            this.Execute(EzeepMethods.PublishPrinters);
        }

        /// <summary>
        /// config must not be null. Its PairingCode is passed as the tool argument, and the same
        /// object is filled with tokens and returned.
        /// </summary>
        public EzeepConfig PollToken(EzeepConfig config)
        {
            this.Execute(EzeepMethods.PollToken, config.PairingCode);
            return this.WaitForRefreshToken(config);
        }

        public void Offline()
        {
            this.Execute(EzeepMethods.Offline);
        }

        public void Online()
        {
            this.Execute(EzeepMethods.Online);
        }

        /// <summary>
        /// Runs one ezeep method and returns the shell result. On a nonzero exit code with error
        /// text, HandleError throws instead. On a nonzero exit code with empty error text, the
        /// failed result is returned after logging.
        /// </summary>
        private ShellResult Execute(string ezeepMethod, params string[] args)
        {
            var tokenSource = new CancellationTokenSource();
            ShellResult result = default(ShellResult);
            var acquired = false;
                      
            try
            {
                this._logHandler.Write(L.Enter, new { method = ezeepMethod });
                // acquired records whether this call took the slot, so finally releases only a
                // slot it holds. Releasing an untaken slot would push the semaphore past its
                // maximum of one and throw.
                acquired = semaphoreSlim.Wait(this._timeout, tokenSource.Token);
                // The Join extension combines the method name and args into one argument string,
                // e.g. the pairing code for the poll-token method.
                result = _host.Shell.RunCommand("ezeep", ezeepMethod.Join(args));
            }
            finally
            {
                if (acquired)
                {
                    semaphoreSlim.Release();
                }
            }

            // Errors are handled after the slot is released. HandleError can call Execute again
            // through GetPairingCode, and holding the slot would make that nested call wait out
            // the full timeout.
            if (result.ExitCode != 0)
            {
                this._logHandler.Write(L.Error, new { method = ezeepMethod, result.Errors });
                HandleError(result);
            }
            
            this._logHandler.Write(L.Exit, new { method = ezeepMethod });
            return result;
        }

        /// <summary>
        /// Checks error categories in a fixed order, and RaiseError always throws, so the first
        /// matching group decides the key. Text matching both a network pattern and invalid_pairing
        /// therefore reports network unreachable. Text that matches no group ends in
        /// ERROR_EZEEP_GENERAL.
        /// </summary>
        private void HandleError(ShellResult result)
        {
            // With no error text there is nothing to classify, so no exception is raised.
            if (string.IsNullOrWhiteSpace(result.Errors))
            {
                return;
            }

            if (result.Errors.Contains(Error.pythonNetworkError1, 
                                       Error.pythonNetworkError2, 
                                       Error.pythonNetworkError3, 
                                       Error.pythonNetworkErrorCustom))
            {
                RaiseError("ERROR_EZEEP_NETWORK_UNREACHABLE", "EzeepConf");
            }
                       
            // A fresh link is requested before reporting the invalid pairing. If that request
            // fails, its own error is thrown instead of this one.
            if (result.Errors.Contains(Error.invalidPairing, Error.noPairingCode))
            {
                this.GetPairingCode();
                RaiseError("ERROR_EZEEP_INVALID_PAIRING", "EzeepConf");
            }

            if (result.Errors.Contains("status:\"504\"","status:\"502\"","status:\"500\"", Error.timeout))
            {
                RaiseError("ERROR_EZEEP_500", "EzeepConf");
            }

            if (result.Errors.Contains(Error.noJsonSystem, Error.noJson, Error.noJsonConfig))
            {
                // This group uses the raw error text as the key rather than an ERROR_ key.
                RaiseError(Error.noJsonSystem, "EzeepConf");
            }
            
            if (result.Errors.Contains(Error.noTokenReceived, Error.noRefreshTokenReceived, Error.noRefreshToken, Error.getLinkFailed))
            {
                RaiseError("ERROR_EZEEP_AUTHENTIATION", "EzeepConf");
            }

            if (result.Errors.Contains(Error.invalidMethod))
            {
                // The only key raised without a member name.
                RaiseError("ERROR_EZEEP_METHOD");
            }
            
            if (result.Errors.Contains(Error.tpuidExists))
            {
                RaiseError("ERROR_EZEEP_TPUID_ALREADY_EXISTS", "EzeepConf");
            }

            // Reached only when no earlier check threw; it carries a fixed message as its value.
            RaiseError("ERROR_EZEEP_GENERAL", "EzeepConf", "Error: check the log or contact the support.");
        }

        /// <summary>
        /// Always throws. key becomes the ValidationResult message and value its only member name,
        /// while member is passed as the exception's value object. The ValidationException is
        /// wrapped in a CommandException under the same key.
        /// </summary>
        public void RaiseError(string key, string member = null, string value = null)
        {
            var ex = new ValidationException(new ValidationResult(key, new[] { value }), null, member);
            throw new CommandException(ex, key);            
        }

        /// <summary>
        /// Each round reads the token file, then sleeps for the polling interval, while the refresh
        /// token is blank and elapsed time is under the timeout. The file holds comma-separated
        /// values, refresh token first and access token second. For example, "r1,a1" sets
        /// RefreshToken r1 and AccessToken a1. A missing file yields an empty string, which splits
        /// to one empty entry and keeps the refresh token blank.
        /// </summary>
        private EzeepConfig WaitForRefreshToken(EzeepConfig config)
        {
            this._logHandler.Write(L.Enter, new { method = "WaitForRefreshToken" });
            if (config == null)
            {
                throw new ArgumentException($"{nameof(EzeepConfig)} is null.");
            }
            // Elapsed time is checked only after each read and sleep, so the loop can overrun the
            // timeout by up to one polling interval.
            return this.WaitFor(((c, t) => String.IsNullOrWhiteSpace(c?.RefreshToken) && t < this._timeout), (c) =>
            {
                var token = this.ReadToken()?.Split(',');
                if (c != null)
                {
                    c.RefreshToken = token != null && token.Length > 0 ? token[0] : null;
                    c.AccessToken = token != null && token.Length > 1 ? token[1] : null;
                }                
                Thread.Sleep(TimeSpan.FromSeconds(this._settings.EzeepTokenPollingIntervalSec));
                return c;
            }, config);
        }

        /// <summary>
        /// Starts from null and rereads the config JSON each round. It keeps the previous object
        /// when the file text is empty, and stops once a Tpuid appears or a fixed ten seconds pass,
        /// independent of the configured timeout.
        /// </summary>
        private EzeepConfig WaitForTpUid(EzeepConfig config)
        {
            this._logHandler.Write(L.Enter, new { method = "WaitForTpUid" });
            return this.WaitFor(((c, t) => String.IsNullOrWhiteSpace(c?.Tpuid) && t < TimeSpan.FromSeconds(10)), (c) =>
            {
                string content = _filesystem.ReadAllText(_settings.EzeepConfig);

                if (!string.IsNullOrWhiteSpace(content))
                {
                    c = JsonConvert.DeserializeObject<EzeepConfig>(content);
                }
                Thread.Sleep(TimeSpan.FromSeconds(this._settings.EzeepTokenPollingIntervalSec));
                return c;
            }, config);
        }

        /// <summary>
        /// The loop is do-while, so the callback runs at least once before the condition is tested,
        /// and each call receives the previous output. Any exception from the callback is logged
        /// and ends the wait with default(TOut), which is null for EzeepConfig, discarding the
        /// progress made so far.
        /// </summary>
        private TOut WaitFor<TOut>(Func<TOut, TimeSpan, bool> condition, Func<TOut, TOut> callback, TOut input)
        {
            var output = input == null ? default(TOut) : input;

            var stopwatch = new Stopwatch();
            stopwatch.Start();
            do
            {
                try
                {
                    output = callback(output);
                }
                catch (Exception ex)
                {
                    this._logHandler.Write(L.Error, new { ex.Message });
                    return default(TOut);
                }
            } while (condition(output, stopwatch.Elapsed));
            return output;
        }

        /// <summary>
        /// Returns an empty string, not null, when the token file is absent, so the caller's Split
        /// still yields one empty entry.
        /// </summary>
        private string ReadToken()
        {
            this._logHandler.Write(L.Enter, new { method = "ReadToken" });
            if(_filesystem.FileExists(_settings.ThnuClntTokenFile))
                return this._filesystem.ReadAllText(this._settings.ThnuClntTokenFile);
            return "";
        }
    }
}
