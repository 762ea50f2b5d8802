/*
 * Actions that can be requested on a Debian service, from start and stop to enable and disable.
 */
namespace BriteLio.Config.Hosting
{
    public enum DebianServiceAction
    {
        Start,
        Stop,
        Status,
        TryRestart,
        Restart,
        Reload,
        Enable,
        Disable
    }
}
