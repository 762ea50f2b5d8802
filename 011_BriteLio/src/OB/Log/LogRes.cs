/*
 * Log texts come in two kinds: methods that build their string at once from their arguments, and
 * LogMessage objects whose placeholders are filled later by Format.
 */
namespace OB.Log;

/// <summary>
/// The configuration service's log messages, by name. Entries with placeholders are filled with
/// Format.
/// </summary>
public static class LogRes
{
    public static string Enter(string method) => $"Enter {method}";

    public static string Leave(string method) => $"Leave {method}";

    /// <summary>
    /// ERROR_Shell_RESULT("Restart", "timeout") gives "Restart failed: timeout".
    /// </summary>
    public static string ERROR_Shell_RESULT(string method, string errors) => $"{method} failed: {errors}";

    public const string KILLED_PREVIOUS_POLL_TOKEN_PROCESSES = "Killed the previous poll_token processes.";

    public static readonly LogMessage ERROR_WHILE_KILLING_PREVIOUS_POLL_TOKEN =
        new("Could not kill the previous poll_token processes: {0}");

    /// <summary>
    /// Takes three arguments, in the order of {0}, {1} and {2}.
    /// </summary>
    public static readonly LogMessage ERROR_WAIT_FOR = new("Waiting for {0} failed: {1} {2}");
}

public sealed class LogMessage
{
    private readonly string _format;

    public LogMessage(string format) => _format = format;

    /// <summary>
    /// Passing fewer arguments than the format has placeholders makes string.Format throw a
    /// FormatException.
    /// </summary>
    public string Format(params object[] args) => string.Format(_format, args);
}
