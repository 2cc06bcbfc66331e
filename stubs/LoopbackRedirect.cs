// Stand-in setting for the sign-in services' token endpoints: points the library's five fixed
// token addresses at a running TokenEndpointStandIn on this machine, through
// WebRequest.RegisterPrefix, with no change to the library. A prefix keeps its first
// registration for the whole process, so call Register once per process.
using System;
using System.Net;

namespace OAuth2Authorizer.Stubs
{
    public sealed class LoopbackRedirect : IWebRequestCreate
    {
        private static readonly string[] TokenUrls =
        {
            "https://www.box.com/api/oauth2/token",
            "https://api.dropbox.com/1/oauth2/token",
            "https://github.com/login/oauth/access_token",
            "https://stackexchange.com/oauth/access_token",
            "https://public-api.wordpress.com/oauth2/token",
        };

        private readonly Uri _standIn;

        private LoopbackRedirect(string standInUrl)
        {
            _standIn = new Uri(standInUrl);
        }

        public static void Register(TokenEndpointStandIn standIn)
        {
            var redirect = new LoopbackRedirect(standIn.BaseUrl);
            foreach (var url in TokenUrls)
                WebRequest.RegisterPrefix(url, redirect);
        }

        public WebRequest Create(Uri uri)
        {
            return WebRequest.CreateHttp(new Uri(_standIn, uri.PathAndQuery));
        }
    }
}
