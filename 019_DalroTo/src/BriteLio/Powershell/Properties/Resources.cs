namespace BriteLio.Powershell.Properties
{
    /// <summary>
    /// Messages of the ezeep session.
    /// </summary>
    internal static class Resources
    {
        internal const string SessionNotInitialized = "The ezeep session is not initialized.";
        internal const string SessionLockReadRecursion = "The ezeep session was read again while it was being read.";
        internal const string SessionLockReadDisposed = "The ezeep session's lock is gone; it cannot be read.";
        internal const string SessionLockWriteRecursion = "The ezeep session was set up again while it was being set up.";
        internal const string SessionLockWriteDisposed = "The ezeep session's lock is gone; it cannot be set up.";
    }
}
