/*
 * Fixed English texts for the cloud session's failure states: not initialized, or its lock
 * re-entered or already disposed, once for reading and once for setting up.
 */
namespace BriteLio.Powershell.Properties
{
    /// <summary>
    /// Messages of the cloud session (EzpSession).
    /// </summary>
    internal static class Resources
    {
        internal const string SessionNotInitialized = "The cloud session is not initialized.";
        internal const string SessionLockReadRecursion = "The cloud session was read again while it was being read.";
        internal const string SessionLockReadDisposed = "The cloud session's lock is gone; it cannot be read.";
        internal const string SessionLockWriteRecursion = "The cloud session was set up again while it was being set up.";
        internal const string SessionLockWriteDisposed = "The cloud session's lock is gone; it cannot be set up.";
    }
}
