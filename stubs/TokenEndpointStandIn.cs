// Stand-in for the sign-in services' token endpoints (Box, DropBox, GitHub, StackExchange,
// WordPress and any standard service): a loopback HTTP server that swaps a posted code for a
// token computed from client_id and code, in the reply shape each service's path is read in.
// It is not a sign-in service; it only lets the library's code-for-token job run here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;

namespace OAuth2Authorizer.Stubs
{
    /// <summary>
    /// Answers token requests on a loopback HttpListener, at a port found free by briefly opening a
    /// TcpListener, from one background thread. Tokens are SHA-256 hex of a label, client_id and
    /// code, so a repeated code gets the same token, unlike real services.
    /// </summary>
    public sealed class TokenEndpointStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// The stand-in's own address, e.g. http://127.0.0.1:PORT/ ; paths are appended to it.
        /// </summary>
        public string BaseUrl { get; }

        public TokenEndpointStandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = string.Format("http://127.0.0.1:{0}/", port);
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                using (context.Response)
                    Answer(context.Request, context.Response);
            }
        }

        private static void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            // Each connection closes after its reply, so no client sends on one the listener drops.
            response.KeepAlive = false;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var form = HttpUtility.ParseQueryString(body);
            var code = form["code"];
            var clientId = form["client_id"];
            // Any non-empty secret passes, where a real service rejects a wrong one, and a missing
            // field gives a bare 400 with no error body.
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(form["client_secret"]))
            {
                response.StatusCode = 400;
                return;
            }
            var token = Hash("access", clientId, code);
            var refresh = Hash("refresh", clientId, code);
            object reply;
            switch (request.Url.AbsolutePath)
            {
                case "/api/oauth2/token":
                    reply = new Dictionary<string, object> { { "access_token", token }, { "expires_in", 3600 }, { "token_type", "bearer" }, { "refresh_token", refresh }, { "restricted_to", new[] { "root_readwrite" } } };
                    break;
                case "/1/oauth2/token":
                    reply = new Dictionary<string, object> { { "access_token", token }, { "token_type", "bearer" }, { "uid", Hash("uid", clientId).Substring(0, 8) } };
                    break;
                case "/login/oauth/access_token":
                    reply = new Dictionary<string, object> { { "access_token", token }, { "token_type", "bearer" }, { "scope", "repo,user" } };
                    break;
                case "/oauth/access_token":
                    reply = string.Format("access_token={0}&expires=86400", HttpUtility.UrlEncode(Convert.ToBase64String(Convert.FromHexString(token))));
                    break;
                case "/oauth2/token":
                    var blogId = Hash("blog", clientId).Substring(0, 6);
                    reply = new Dictionary<string, object> { { "access_token", token }, { "token_type", "bearer" }, { "blog_id", blogId }, { "blog_url", "http://blog-" + blogId + ".example" } };
                    break;
                default:
                    reply = new Dictionary<string, object> { { "access_token", token }, { "token_type", "bearer" }, { "expires_in", 3600 }, { "refresh_token", refresh }, { "scope", "read" } };
                    break;
            }
            var text = reply as string;
            response.ContentType = text != null ? "text/plain" : "application/json";
            var bytes = Encoding.UTF8.GetBytes(text ?? System.Text.Json.JsonSerializer.Serialize(reply));
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static string Hash(params string[] parts)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(string.Join("|", parts)))).ToLowerInvariant();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
