using Newtonsoft.Json;

namespace dalralia.login.common
{
    /// <summary>
    /// What the login tool prints for its caller: {"access_token":…}.
    /// </summary>
    public class AccessTokenDto<T>
    {
        public AccessTokenDto(T accessToken)
        {
            AccessToken = accessToken;
        }

        [JsonProperty("access_token")]
        public T AccessToken { get; }
    }
}
