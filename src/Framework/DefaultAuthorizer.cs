/*
 * Authorizer for a provider following the standard code flow with caller-given endpoints. It uses
 * the same URL format and form fields, grant_type included, as BoxAuthorizer, and reads the reply
 * straight into AccessTokenResponse.
 */
using System.Collections.Specialized;
using System.IO;
using OAuth2Authorizer.Serialization;

namespace OAuth2Authorizer.Framework
{
    internal class DefaultAuthorizer : AuthorizerBase, IAuthorizer
    {
        /// <summary>
        /// Placeholders: 0 endpoint, 1 response type, 2 app key, 3 redirect URL, 4 state.
        /// </summary>
        private static readonly string AuthorizeUrlTemplate = "{0}?response_type={1}&client_id={2}&redirect_uri={3}&state={4}";
        private static readonly string AuthType = "code";

        private static readonly string GrantTypeValue = "authorization_code";

        internal string AuthorizeUrl { get; set; }
        /// <summary>
        /// Writes through to the base token URL, since the constructor passes an empty one and
        /// AuthorizerBuilder.CreateDefault sets it afterwards.
        /// </summary>
        internal string TokenUrl
        {
            get { return _tokenUrl; }
            set { _tokenUrl = value; }
        }

        public DefaultAuthorizer() : base(string.Empty)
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
            // No intermediate contract here, so only the members AccessTokenResponse maps are
            // filled.
            var serializer = SerializerFactory.CreateSerializer<AccessTokenResponse>(contentType);
            return serializer.ReadObject(stream);
        }
    }
}
