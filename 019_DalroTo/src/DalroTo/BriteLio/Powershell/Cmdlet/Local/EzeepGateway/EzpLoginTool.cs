/*
 * Gets and removes access tokens by running an external login tool found relative to this
 * assembly's folder. Each call runs the tool with "--appid", the session's ClientId, and one
 * option. GetToken uses "--output-token" and reads the "access_token" property from the JSON the
 * tool prints. DeleteToken uses "-o" and ignores the output. The tool's stdout becomes the result,
 * and a non-zero exit code becomes an exception.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BriteLio.Powershell.Properties;
using Flurl.Util;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Local.EzeepGateway
{
  public class EzpLoginTool
  {
    public async Task<EzpToken> GetToken(CancellationToken cancellationToken)
    {
      var tokenData = await GetFreshToken(cancellationToken);
      if (string.IsNullOrWhiteSpace(tokenData))
      {
        throw new Exception("Could not load the connectors, due to an missing token.");
      }

      // Only AccessToken is set on the new token here.
      return new EzpToken { AccessToken = tokenData };
    }

    public async Task DeleteToken(CancellationToken cancellationToken)
    {
      await StartEzeepLoginWin("-o", cancellationToken);
    }

    private async Task<string> GetFreshToken(CancellationToken cancellationToken)
    {
      var response = await StartEzeepLoginWin("--output-token", cancellationToken);

      if (string.IsNullOrWhiteSpace(response))
      {
        throw new ArgumentNullException("LoginToolResponse");
      }
      // The output is parsed as generic JSON and flattened by Flurl's ToKeyValuePairs, and the
      // value under the exact key "access_token" is taken.
      var accessToken = JsonConvert.DeserializeObject(response).ToKeyValuePairs().FirstOrDefault(pair => pair.Key.Equals("access_token")).Value.ToString();
      if (string.IsNullOrWhiteSpace(accessToken))
      {
        throw new ArgumentNullException("Could not parse the token from logintool.");
      }

      return accessToken;
    }

    private async Task<string> StartEzeepLoginWin(string parameter, CancellationToken cancellationToken)
    {
      var executingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      if (string.IsNullOrWhiteSpace(executingDirectory))
      {
        throw new FileNotFoundException("path to login tool is empty.");
      }
      // The configured path may contain environment variables. It is joined to the assembly
      // folder, so a relative setting resolves next to the DLL.
      var loginToolPath = Path.Combine(executingDirectory, Environment.ExpandEnvironmentVariables(Settings.Default.EzpLoginToolPath));
      try
      {
        return await StartProcessAsync(loginToolPath, new[] { "--appid", EzpSession.Instance.ClientId, parameter }, cancellationToken);
      }
      catch (Exception)
      {
        // Any failure, including a non-zero exit that carries the tool's error text, surfaces only
        // as this message, and the caught exception is not attached.
        throw new Exception($"Could not start {loginToolPath}.");
      }
    }

    private Task<string> StartProcessAsync(string loginToolPath, string[] args, CancellationToken ct)
    {
      // The token is passed only to StartNew, so it can stop the task from starting but cannot
      // stop a tool that is already running.
      return Task.Factory.StartNew(() => StartProcess(loginToolPath, args), ct);
    }

    private string StartProcess(string path, params string[] args)
    {
      var startInfo = new ProcessStartInfo
      {
        RedirectStandardOutput = true,
        RedirectStandardError = true,
        UseShellExecute = false,
        FileName = path,
        Arguments = string.Join(" ", args.Select(QuoteArgument))
      };
      using (var process = new Process())
      {
        process.StartInfo = startInfo;
        process.Start();
        // Reads both streams while the tool runs, then waits for exit.
        var errorTask = process.StandardError.ReadToEndAsync();
        // Stdout is read here while stderr drains on its own task, so neither pipe can fill up and
        // block the tool.
        var output = process.StandardOutput.ReadToEnd();
        var errorOutput = errorTask.Result;
        process.WaitForExit();
        if (process.ExitCode != 0)
        {
          var processError = errorOutput;
          if (string.IsNullOrWhiteSpace(processError))
          {
            // This fixed message is used only when the tool exits with an error and writes nothing
            // to stderr.
            throw new Exception("ezwinlogintool failed.");
          }

          throw new Exception(processError);
        }

        return output;
      }
    }

    private static string QuoteArgument(string argument)
    {
      // Arguments without a space, tab or quote, such as "--appid", pass through unchanged.
      if (string.IsNullOrEmpty(argument) || argument.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
      {
        return argument;
      }

      // Follows the Windows argument-parsing rules: backslashes before a quote are doubled and the
      // quote itself is escaped, so a "b becomes a \"b.
      var escaped = Regex.Replace(argument, @"(\\*)""", @"$1$1\""");
      // Trailing backslashes are doubled so they cannot escape the closing quote. For example,
      // C:\My Dir\ becomes "C:\My Dir\\".
      escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
      return "\"" + escaped + "\"";
    }
  }
}
