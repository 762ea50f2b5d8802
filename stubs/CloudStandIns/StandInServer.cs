// Stand-in: the HTTP loop that both cloud stand-ins share, on 127.0.0.1 only.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CloudStandIns
{
    public abstract class StandInServer : IDisposable
    {
        private readonly HttpListener listener_ = new HttpListener();

        protected StandInServer(int port)
        {
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener_.Prefixes.Add(BaseUrl);
            listener_.Start();
            Task.Run(Serve);
        }

        public string BaseUrl { get; }

        private async Task Serve()
        {
            while (listener_.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener_.GetContextAsync();
                }
                catch (Exception) when (!listener_.IsListening)
                {
                    return;
                }

                // Requests are served one at a time, each read and answered before the next is
                // accepted, unlike the cloud services this stands in for, which serve many at
                // once.
                try
                {
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }

                    lock (this)
                    {
                        Handle(context.Request, body, context.Response);
                    }
                }
                catch (Exception e)
                {
                    Reply(context.Response, 500, new { error = e.Message });
                }
            }
        }

        protected abstract void Handle(HttpListenerRequest request, string body, HttpListenerResponse response);

        protected static void Reply(HttpListenerResponse response, int status, object json)
        {
            response.StatusCode = status;
            var bytes = json == null ? new byte[0] : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(json));
            response.ContentType = "application/json";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        public void Dispose() => listener_.Close();
    }
}
