using System;

namespace DalroTo.BriteLio.Transport.Models.Authentication
{
    /// <summary>
    /// Data class of a simple token to secure a request.
    /// </summary>
    public class TokenConfig : ModelBase
    {
        /// <summary>
        /// Creates a new configuration token
        /// </summary>
        /// <returns></returns>
        public static TokenConfig CreateInstance()
        {
            // Created is stamped in UTC. Token is a fresh GUID in its default 36-character form
            // with hyphens.
            return new TokenConfig
            {
                Created = DateTime.UtcNow,
                Token = Guid.NewGuid().ToString(),
            };
        }

        /// <summary>
        /// Token string.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// DateTime is this token was created.
        /// </summary>
        public DateTime Created { get; set; }
    }
}
