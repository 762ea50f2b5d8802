/*
 * Holds an access token string and its creation time, which defaults to the current UTC time.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Local.EzeepGateway
{
    using System;

    public class EzpToken
    {
        public EzpToken()
        {
        }

        public string AccessToken;

        public DateTime Created = DateTime.UtcNow;
    }
}
