// Stand-in for the sign-in service (sign-in services are not rebuilt): pairing, the access token
// (202 while the pairing is pending, 200 once approved), refresh and who-am-I, with tokens it makes
// itself. Opening a pairing's auth_url (the login page) signs the user in: the pairing is approved,
// or refused when the server is told to refuse.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace CloudStandIns.SignIn
{
    public class SignInServer : StandInServer
    {
        private readonly Dictionary<string, bool?> pairings_ = new Dictionary<string, bool?>();
        private readonly HashSet<string> accessTokens_ = new HashSet<string>();
        private readonly HashSet<string> refreshTokens_ = new HashSet<string>();

        public SignInServer(int port) : base(port)
        {
        }

        /// <summary>
        /// Whether the login page refuses the pairings opened on it.
        /// </summary>
        public bool Refuse { get; set; }

        protected override void Handle(HttpListenerRequest request, string body, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath;
            if (path == "/login/" && pairings_.ContainsKey(request.QueryString["pairing_code"] ?? ""))
            {
                pairings_[request.QueryString["pairing_code"]] = !Refuse;
                Reply(response, 200, new { signed_in = !Refuse });
            }
            else if (path == "/auth/me/")
            {
                var known = accessTokens_.Contains((request.Headers["Authorization"] ?? "").Replace("Bearer ", ""));
                Reply(response, known ? 200 : 401, known ? (object)new { user_name = "stand-in user", email = "user@127.0.0.1" } : new { error = "invalid_token" });
            }
            else if (request.HttpMethod != "POST" || !(request.Headers["Authorization"] ?? "").StartsWith("Basic "))
            {
                Reply(response, 404, new { error = "not_found" });
            }
            else if (path == "/oauth/pair/")
            {
                var code = Guid.NewGuid().ToString("N");
                pairings_[code] = null;
                Reply(response, 200, new { pairing_code = code, auth_url = BaseUrl + "login/?pairing_code=" + code });
            }
            else if (path == "/oauth/access_token/")
            {
                AccessToken(Form(body, request.ContentType), response);
            }
            else
            {
                Reply(response, 404, new { error = "not_found" });
            }
        }

        private void AccessToken(IDictionary<string, string> form, HttpListenerResponse response)
        {
            form.TryGetValue("pairing_code", out var code);
            form.TryGetValue("refresh_token", out var refreshToken);
            if (form["grant_type"] == "pairing_code" && code != null && pairings_.TryGetValue(code, out var approved) && approved != false)
            {
                if (approved == null)
                {
                    Reply(response, 202, new { });
                    return;
                }

                pairings_.Remove(code);
            }
            else if (!(form["grant_type"] == "refresh_token" && refreshToken != null && refreshTokens_.Remove(refreshToken)))
            {
                Reply(response, 400, new { error = code != null && pairings_.ContainsKey(code) ? "access_denied" : "invalid_grant" });
                return;
            }

            // These tokens never expire here, whatever expires_in says: an access token stays
            // valid in accessTokens_ for as long as the server runs.
            var tokens = new { access_token = Guid.NewGuid().ToString("N"), refresh_token = Guid.NewGuid().ToString("N"), expires_in = 3600, token_type = "Bearer" };
            accessTokens_.Add(tokens.access_token);
            refreshTokens_.Add(tokens.refresh_token);
            Reply(response, 200, tokens);
        }

        /// <summary>
        /// The fields of a multipart/form-data body.
        /// </summary>
        private static IDictionary<string, string> Form(string body, string contentType)
        {
            var boundary = "--" + contentType.Split(new[] { "boundary=" }, StringSplitOptions.None).Last().Trim('"');
            return body.Split(new[] { boundary }, StringSplitOptions.None)
                .Select(part => Regex.Match(part, "name=\"?([^\";\r\n]+)\"?[^\r\n]*\r\n(?:[^\r\n]+\r\n)*\r\n(.*)\r\n$", RegexOptions.Singleline))
                .Where(m => m.Success)
                .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
        }
    }
}
