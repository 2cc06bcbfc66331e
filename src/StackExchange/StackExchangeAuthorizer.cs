/*
 * Fixed-endpoint authorizer for one provider, with the same request shapes as GitHubAuthorizer.
 * The authorize URL carries client id, redirect URI and state, and the token POST carries code,
 * client credentials and redirect URI. The reply is read into StackExchangeAccessToken.
 */
using System.Collections.Specialized;
using System.IO;
using OAuth2Authorizer.Framework;
using OAuth2Authorizer.Serialization;

namespace OAuth2Authorizer.StackExchange
{
    internal class StackExchangeAuthorizer : AuthorizerBase, IAuthorizer
    {
        private static readonly string AuthorizeUrl = "https://stackexchange.com/oauth";
        /// <summary>
        /// Placeholders: 0 endpoint, 1 app key, 2 redirect URL, 3 state; values go in unencoded.
        /// </summary>
        private static readonly string AuthorizeUrlTemplate = "{0}?client_id={1}&redirect_uri={2}&state={3}";

        private static readonly string TokenUrl = "https://stackexchange.com/oauth/access_token";

        public StackExchangeAuthorizer() : base(TokenUrl)
        {
        }

        protected override string GetAuthorizeUrlInternal(string appKey, string redirectUrl, string state)
        {
            return string.Format(AuthorizeUrlTemplate, AuthorizeUrl, appKey, redirectUrl, state);
        }

        /// <summary>
        /// No grant_type field is sent.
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
            // The reply's content type selects JSON or form decoding.
            var serializer = SerializerFactory.CreateSerializer<StackExchangeAccessToken>(contentType);
            var accessToken = serializer.ReadObject(stream);
            return accessToken.AsAccessTokenResponse();
        }
    }
}
