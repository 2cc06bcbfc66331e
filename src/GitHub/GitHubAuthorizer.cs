/*
 * Fixed-endpoint authorizer for one provider. The authorize URL carries client id, redirect URI
 * and state, and the token request posts code, client credentials and redirect URI. The reply is
 * read into GitHubAccessToken by JSON or form decoding, depending on its content type.
 */
using System.Collections.Specialized;
using System.IO;
using System.Web;
using OAuth2Authorizer.Framework;
using OAuth2Authorizer.Serialization;

namespace OAuth2Authorizer.GitHub
{
    internal class GitHubAuthorizer : AuthorizerBase, IAuthorizer
    {
        private static readonly string AuthorizeUrl = "https://github.com/login/oauth/authorize";
        /// <summary>
        /// Placeholders: 0 endpoint, 1 app key, 2 redirect URL, 3 state; values go in as given.
        /// </summary>
        private static readonly string AuthorizeUrlTemplate = "{0}?client_id={1}&redirect_uri={2}&state={3}";

        private static readonly string TokenUrl = "https://github.com/login/oauth/access_token";

        public GitHubAuthorizer() : base(TokenUrl)
        {
        }

        protected override string GetAuthorizeUrlInternal(string appKey, string redirectUrl, string state)
        {
            return string.Format(AuthorizeUrlTemplate, AuthorizeUrl, appKey, redirectUrl, state);
        }

        /// <summary>
        /// No grant_type field here, unlike BoxAuthorizer and DefaultAuthorizer.
        /// </summary>
        protected override NameValueCollection GetTokenRequestParameters(string appKey, string appSecret, string redirectUrl, string code)
        {
            var parameters = new NameValueCollection();
            parameters.Add("code", code);
            parameters.Add("client_id", appKey);
            parameters.Add("client_secret", appSecret);
            parameters.Add("redirect_uri", redirectUrl);
            return parameters;
        }

        protected override AccessTokenResponse GetResponseObject(Stream stream, string contentType)
        {
            var serializer = SerializerFactory.CreateSerializer<GitHubAccessToken>(contentType);
            var accessToken = serializer.ReadObject(stream);
            return accessToken.AsAccessTokenResponse();
        }
    }
}
