/*
 * Drives the external ezeep command through the host shell, with one public method per ezeep
 * action. Failure text from stderr is mapped to a CommandException carrying a message key. Most
 * calls go through Execute, which serialises shell runs across all instances with a static lock.
 * PollToken first kills poll_token processes left from earlier calls and runs without the lock,
 * then polls the token file until a refresh token appears, the timeout passes or the caller
 * cancels. Publish runs the publish command, then polls the ezeep config file on a worker task
 * until a Tpuid appears.
 */
using BriteLio.Common.Extensions;
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Ezeep;
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using OB.Log;

namespace BriteLio.Config.Data.Backend.ezeep
{
  public class EzeepNetworkBackend : INetworkEzeepBackend
  {
    /// <summary>
    /// Substrings that HandleError searches for in stderr to pick an error key.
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

    private readonly ISettings _settings;
    private readonly ILogHandler _logHandler;
    private readonly IHost _host;
    private readonly IFileSystem _filesystem;
    /// <summary>
    /// Static, so concurrent shell runs are serialised across every instance, not just one.
    /// </summary>
    private readonly static object EzeepNetworkLock = new object();
    private readonly TimeSpan _timeout;

    public EzeepNetworkBackend (
      ISettings settings,
      ILogService logService,
      IHost host,
      IFileSystem filesystem)
    {
      _settings = settings;
      _host = host;
      _filesystem = filesystem;
      _logHandler = logService.GetHandler<EzeepNetworkBackend>(this);
      // The setting is in seconds; for example, 60 gives a one-minute wait for the refresh token.
      _timeout = TimeSpan.FromSeconds(_settings.EzeepTokenPollingTimeoutSec);
    }

    public EzeepNetworkBackend (
      ISettings settings,
      ILogService logService,
      IHost host,
      IFileSystem filesystem,
      TimeSpan timeout)
    {
      _settings = settings;
      _host = host;
      _filesystem = filesystem;
      _logHandler = logService.GetHandler<EzeepNetworkBackend>(this);
      _timeout = timeout;
    }

    public async Task GetPairingCode()
    {
      await Execute(EzeepMethods.GetLink);
    }

    public async Task SignOut()
    {
      await Execute(EzeepMethods.SignOut);
    }

    public async Task Delete()
    {
      await Execute(EzeepMethods.Delete);
    }

    public async Task Offline()
    {
      await Execute(EzeepMethods.Offline);
    }

    public async Task<EzeepConfig> Publish(CancellationToken ct)
    {
      try
      {
        await Execute(EzeepMethods.Publish);
        // Waits at most 10 seconds for a Tpuid. After a timeout or cancellation it returns
        // whatever config was last read, which may be null.
        return await WaitForTpUid(ct, 10);
      }
      catch (Exception)
      {
        // Logs a fixed key, then rethrows the original exception unchanged.
        _logHandler.Error("ERROR_EZEEP_PUBLISH_PRINTERS");
        throw;
      }
    }

    public async Task PublishPrinters()
    {
      await Execute(EzeepMethods.PublishPrinters);
    }

    public async Task<EzeepConfig> PollToken(EzeepConfig config, CancellationToken ct)
    {
      // Stops any python process still running ezeep.py poll_token from an earlier call before a
      // new one is started.
      KillPreviousPollTokenProcesses();

      // Runs outside EzeepNetworkLock with the pairing code as argument.
      await ExecuteWithoutLock(EzeepMethods.PollToken, config.PairingCode);
      return await WaitForRefreshToken(config, ct);
    }

    public async Task Online()
    {
      await Execute(EzeepMethods.Online);
    }

    private async Task<ShellResult> Execute(string ezeepMethod, params string[] args)
    {
      _logHandler.Information(LogRes.Enter(ezeepMethod));

      ShellResult result;
      // Only the shell run sits inside the lock, because C# does not allow await inside a lock
      // body; HandleError runs after it is released.
      lock (EzeepNetworkLock)
      {
        result = _host.Shell.RunCommand("ezeep", ezeepMethod.Join(args));
      }

      // HandleError throws whenever stderr has text. With blank stderr, a nonzero result is
      // returned to the caller without an exception.
      if (result.ExitCode != 0)
      {
        _logHandler.Error(LogRes.ERROR_Shell_RESULT(ezeepMethod, result.Errors));
        await HandleError(result);
      }

      _logHandler.Information(LogRes.Leave(ezeepMethod));

      return result;
    }

    private async Task<ShellResult> ExecuteWithoutLock(string ezeepMethod, params string[] args)
    {
      _logHandler.Information(LogRes.Enter(ezeepMethod));

      var result = _host.Shell.RunCommand("ezeep", ezeepMethod.Join(args));

      if (result.ExitCode != 0)
      {
        _logHandler.Error(LogRes.ERROR_Shell_RESULT(ezeepMethod, result.Errors));
        await HandleError(result);
      }

      _logHandler.Information(LogRes.Leave(ezeepMethod));

      return result;
    }

    private void KillPreviousPollTokenProcesses()
    {
      try
      {
        // pkill exits with 0 only when at least one process matched, so nothing is logged when
        // none was running. Exceptions from the run are logged as a warning and swallowed.
        var pkillResult = _host.Shell.RunCommand(@"pkill", "-f", @"^/usr/bin/python.? /etc/ezeep/ezeep.py poll_token ");
        if (pkillResult.ExitCode == 0)
        {
          _logHandler.Information(LogRes.KILLED_PREVIOUS_POLL_TOKEN_PROCESSES);
        }
      }
      catch (Exception ex)
      {
        _logHandler.Warning(LogRes.ERROR_WHILE_KILLING_PREVIOUS_POLL_TOKEN.Format(ex.Message));
      }
    }

    private async Task HandleError(ShellResult result)
    {
      // Without error text there is nothing to classify, so no exception is raised.
      if (string.IsNullOrWhiteSpace(result.Errors))
      {
        return;
      }

      // The checks run in order and the first match throws, so this order sets the priority
      // between overlapping messages.
      if (result.Errors.Contains(Error.pythonNetworkError1, Error.pythonNetworkError2, Error.pythonNetworkError3, Error.pythonNetworkErrorCustom))
      {
        RaiseError("ERROR_EZEEP_NETWORK_UNREACHABLE", "EzeepConf", null);
      }

      if (result.Errors.Contains(Error.invalidPairing, Error.noPairingCode))
      {
        // Requests a fresh pairing code before reporting the invalid pairing. If that request
        // fails, its own error is thrown instead.
        await GetPairingCode();
        RaiseError("ERROR_EZEEP_INVALID_PAIRING", "EzeepConf", null);
      }

      if (result.Errors.Contains("status:\"504\"", "status:\"502\"", "status:\"500\"", Error.timeout))
      {
        RaiseError("ERROR_EZEEP_500", "EzeepConf", null);
      }

      if (result.Errors.Contains(Error.noJsonSystem, Error.noJson, Error.noJsonConfig))
      {
        // Uses the system message text itself as the key, unlike the other branches.
        RaiseError(Error.noJsonSystem, "EzeepConf", null);
      }

      if (result.Errors.Contains(Error.noTokenReceived, Error.noRefreshTokenReceived, Error.noRefreshToken, Error.getLinkFailed))
      {
        RaiseError("ERROR_EZEEP_AUTHENTIATION", "EzeepConf", null);
      }

      if (result.Errors.Contains(Error.tpuidExists))
      {
        RaiseError("ERROR_EZEEP_TPUID_ALREADY_EXISTS", "EzeepConf", null);
      }

      if (result.Errors.Contains(Error.createConnector, Error.updateConnector, Error.get_printers, Error.writeFile, Error.deleteToken))
      {
        RaiseError("ERROR_EZEEP_PUBLISH", "EzeepConf", null);
      }

      if (result.Errors.Contains(Error.invalidMethod))
      {
        RaiseError("ERROR_EZEEP_METHOD");
      }

      // Default Error
      RaiseError("ERROR_EZEEP_GENERAL", "EzeepConf", "Error: check the log or contact the support.");
    }

    /// <summary>
    /// Always throws. The key becomes the ValidationResult message, and the ValidationException is
    /// wrapped in a CommandException with the same key.
    /// </summary>
    public void RaiseError(string key, string member = null, string value = null)
    {
      var ve = new ValidationException(new ValidationResult(key, new[] { value }), null, member);
      throw new CommandException(ve, key);
    }

    /// <summary>
    /// Synchronous polling through WaitFor. It reads the token file at least once, then repeats
    /// until a refresh token is set or _timeout elapses, sleeping the configured interval after
    /// each read.
    /// </summary>
    private EzeepConfig WaitForRefreshToken(EzeepConfig config)
    {
      _logHandler.Debug(LogRes.Enter(nameof(WaitForRefreshToken)));

      if (config == null)
      {
        throw new ArgumentException("EzeepConfig is null.");
      }

      return WaitFor(
        (c, t) =>
          String.IsNullOrWhiteSpace(c?.RefreshToken)
          && t < _timeout,
        (c) =>
        {
          // The token file holds refresh and access tokens separated by a comma. "r1,a1" sets
          // both, "r1" leaves AccessToken null, and a missing file yields RefreshToken "" with
          // AccessToken null.
          var tokenData = ReadToken()?.Split(',');
          if (c != null)
          {
            c.RefreshToken = tokenData?.Length > 0 ? tokenData?[0] : null;
            c.AccessToken = tokenData?.Length > 1 ? tokenData?[1] : null;
          }

          System.Threading.Thread.Sleep(TimeSpan.FromSeconds(_settings.EzeepTokenPollingIntervalSec));

          return c;
        },
        config);
    }

    private Task<EzeepConfig> WaitForTpUid(CancellationToken ct, short timeoutInSec = 10)
    {
      _logHandler.Debug(LogRes.Enter(nameof(WaitForTpUid)));

      // Thread.Sleep blocks the worker thread between reads. A token already cancelled before
      // start cancels the task without running the loop.
      return Task.Factory.StartNew(() =>
      {
        return WaitFor<EzeepConfig>(
          (c, t) => String.IsNullOrWhiteSpace(c?.Tpuid) && t < TimeSpan.FromSeconds(timeoutInSec) && !ct.IsCancellationRequested,
          (c) =>
          {
            // Each pass replaces the config with a fresh deserialisation. A blank file keeps the
            // previous value, which starts as null.
            var json = _filesystem.ReadAllText(_settings.EzeepConfig);
            if (!string.IsNullOrWhiteSpace(json))
            {
              c = Newtonsoft.Json.JsonConvert.DeserializeObject<EzeepConfig>(json);
            }
            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(_settings.EzeepTokenPollingIntervalSec));
            return c;
          },
          null);
      }, ct);
    }

    private async Task<EzeepConfig> WaitForRefreshToken(EzeepConfig config, CancellationToken ct)
    {
      _logHandler.Information(LogRes.Enter(nameof(WaitForRefreshToken)));

      if (config == null)
      {
        throw new ArgumentException("EzeepConfig is null.");
      }

      var sw = new Stopwatch();
      sw.Start();

      // Ends when a refresh token is present, _timeout has elapsed or cancellation is requested.
      while (String.IsNullOrWhiteSpace(config.RefreshToken) && sw.Elapsed < _timeout && !ct.IsCancellationRequested)
      {
        var tokenData = ReadToken()?.Split(',');
        config.RefreshToken = tokenData?.Length > 0 ? tokenData?[0] : null;
        config.AccessToken = tokenData?.Length > 1 ? tokenData?[1] : null;

        // Fixed one-second pause. Cancellation during the delay throws TaskCanceledException
        // instead of returning the config.
        await Task.Delay(TimeSpan.FromSeconds(1), ct);
      }

      return config;
    }

    /// <summary>
    /// Runs callback at least once, then repeats while condition holds for the result and elapsed
    /// time. Any callback exception is logged and returns default, which is null for the config
    /// type.
    /// </summary>
    private TOut WaitFor<TOut>(Func<TOut, TimeSpan, bool> condition, Func<TOut, TOut> callback, TOut input)
    {
      var result = input;
      var sw = new Stopwatch();
      sw.Start();

      do
      {
        try
        {
          result = callback(result);
        }
        catch (Exception ex)
        {
          _logHandler.Error(LogRes.ERROR_WAIT_FOR.Format($"{typeof(TOut)}", ex.Message, ex.StackTrace));
          return default(TOut);
        }

      } while (condition(result, sw.Elapsed));

      return result;
    }

    private string ReadToken()
    {
      _logHandler.Information(LogRes.Enter(nameof(ReadToken)));
      if (_filesystem.FileExists(_settings.ThnuClntTokenFile))
      {
        return _filesystem.ReadAllText(_settings.ThnuClntTokenFile);
      }

      // A missing file gives an empty string, which Split turns into one empty element.
      return "";
    }
  }
}
