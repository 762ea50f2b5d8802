// Stand-in for the cloud's connector API: the signed-in user's connectors (hubs), each with the
// management_url that reaches the hub, listed in pages, read one by one, and deleted. The connectors
// come from a JSON file (an array in the API's own field names); any bearer token is accepted, except
// that with ExpireOnce the next request is answered 401, as when its token has expired.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudStandIns.Connectors
{
    public class ConnectorApiServer : StandInServer
    {
        private const int PageSize = 2;
        private readonly List<JObject> connectors_;

        public ConnectorApiServer(int port, string connectorsFile) : base(port)
        {
            connectors_ = JsonConvert.DeserializeObject<List<JObject>>(File.ReadAllText(connectorsFile));
        }

        public bool ExpireOnce { get; set; }

        protected override void Handle(HttpListenerRequest request, string body, HttpListenerResponse response)
        {
            var segments = request.Url.AbsolutePath.Trim('/').Split('/');
            var connector = connectors_.FirstOrDefault(c => segments.Length == 2 && (string)c["id"] == segments[1]);
            if (!(request.Headers["Authorization"] ?? "").StartsWith("Bearer ") || request.Headers["Authorization"].Length <= 7 || ExpireOnce)
            {
                ExpireOnce = false;
                Reply(response, 401, new { detail = "Authentication credentials were not provided." });
            }
            else if (segments[0] != "connectors" || segments.Length > 2 || (segments.Length == 2 && connector == null))
            {
                Reply(response, 404, new { detail = "Not found." });
            }
            else if (connector != null && request.HttpMethod == "DELETE")
            {
                connectors_.Remove(connector);
                Reply(response, 204, null);
            }
            else if (connector != null)
            {
                Reply(response, 200, connector);
            }
            else
            {
                int.TryParse(request.QueryString["page"], out var page);
                page = page < 1 ? 1 : page;
                var pageUrl = BaseUrl + "connectors/?page=";
                Reply(response, 200, new
                {
                    count = connectors_.Count,
                    next = page * PageSize < connectors_.Count ? pageUrl + (page + 1) : null,
                    previous = page > 1 ? pageUrl + (page - 1) : null,
                    results = connectors_.Skip((page - 1) * PageSize).Take(PageSize)
                });
            }
        }
    }
}
