using System;
using dalralia.login.common;

namespace dalralia.login.win.Ipc
{
    /// <summary>
    /// Hands the WebView runtime path and the login URL to the UI process; its Finalize call tells
    /// that the UI has everything.
    /// </summary>
    internal class LoginHandlerImpl : ILoginHandler
    {
        private readonly string runtimeLocation_;
        private readonly string url_;
        private readonly Action onFinished_;

        public LoginHandlerImpl(string runtimeLocation, string url, Action onFinished)
        {
            runtimeLocation_ = runtimeLocation;
            url_ = url;
            onFinished_ = onFinished;
        }

        public string GetRuntimeLocation() => runtimeLocation_;

        public string GetUrl() => url_;

        public void Finalize(string url) => onFinished_();
    }
}
