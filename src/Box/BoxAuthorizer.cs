/*
 * Fixed-endpoint authorizer for one provider using the authorization-code flow. It builds the
 * authorize URL with response_type=code and state, lets AuthorizerBase post code, grant type,
 * client credentials and redirect URI to the token endpoint, and reads the reply into
 * BoxAccessToken before converting it.
 */
using System.Collections.Specialized;
using System.IO;
using OAuth2Authorizer.Framework;
using OAuth2Authorizer.Serialization;

namespace OAuth2Authorizer.Box
{
    internal class BoxAuthorizer : AuthorizerBase, IAuthorizer
    {
        private static readonly string AuthorizeUrl = "https://www.box.com/api/oauth2/authorize";
        /// <summary>
        /// Placeholders: 0 endpoint, 1 response type, 2 app key, 3 redirect URL, 4 state; values
        /// are inserted as given, without URL encoding.
        /// </summary>
        private static readonly string AuthorizeUrlTemplate = "{0}?response_type={1}&client_id={2}&redirect_uri={3}&state={4}";
        private static readonly string AuthType = "code";

        private static readonly string TokenUrl = "https://www.box.com/api/oauth2/token";
        private static readonly string GrantTypeValue = "authorization_code";

        /// <summary>
        /// The token URL goes to the base class, which posts to it in GetAccessToken.
        /// </summary>
        public BoxAuthorizer() : base(TokenUrl)
        {
        }

        protected override string GetAuthorizeUrlInternal(string appKey, string redirectUrl, string state)
        {
            return string.Format(AuthorizeUrlTemplate, AuthorizeUrl, AuthType, appKey, redirectUrl, state);
        }

        protected override NameValueCollection GetTokenRequestParameters(string appKey, string appSecret, string redirectUrl, string code)
        {
            var parameters = new NameValueCollection();
            parameters.Add("code", code);
            parameters.Add("grant_type", GrantTypeValue);
            parameters.Add("client_id", appKey);
            parameters.Add("client_secret", appSecret);
            parameters.Add("redirect_uri", redirectUrl);
            return parameters;
        }

        protected override AccessTokenResponse GetResponseObject(Stream stream, string contentType)
        {
            // The reply's content type picks JSON or form-encoded reading.
            var serializer = SerializerFactory.CreateSerializer<BoxAccessToken>(contentType);
            var accessToken = serializer.ReadObject(stream);
            return accessToken.AsAccessTokenResponse();
        }
    }
}
