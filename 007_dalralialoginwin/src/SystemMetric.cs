namespace dalralia.login.win
{
    /// <summary>
    /// Indexes for user32's GetSystemMetrics.
    /// </summary>
    internal enum SystemMetric
    {
        SM_REMOTESESSION = 0x1000
    }
}
