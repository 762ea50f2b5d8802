using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace dalralia.login.common
{
    /// <summary>
    /// The signed-in user's profile as the sign-in service's who-am-I answers it.
    /// </summary>
    public class Me
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Profile { get; set; }
    }
}
