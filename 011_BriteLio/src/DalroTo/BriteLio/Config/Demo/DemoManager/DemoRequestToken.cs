/*
 * Keeps one request token in memory; SetToken ignores null, empty or whitespace values, so
 * GetToken returns the last valid token, or null if none was set.
 */
using DalroTo.BriteLio.Config.Data.Manager.Interfaces;

namespace DalroTo.BriteLio.Config.Demo.DemoManager
{
    public class DemoRequestToken : IRequestContext
    {
        string token;

        public DemoRequestToken() {}

        public void SetToken(string token)
        {
            if (string.IsNullOrWhiteSpace(token))
                return;

            this.token = token;
        }
        public string GetToken()
        {
            return token;
        }
    }
}
