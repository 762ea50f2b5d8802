namespace dalralia.login.common
{
    /// <summary>
    /// What the integrated browser window asks its parent over the pipe.
    /// </summary>
    public interface ILoginHandler
    {
        string GetRuntimeLocation();
        string GetUrl();
        void Finalize(string url);
    }
}
