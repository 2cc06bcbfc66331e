using System.Collections.Specialized;
using System.IO;
using OAuth2Authorizer.Framework;
using OAuth2Authorizer.Serialization;

namespace OAuth2Authorizer.DropBox
{
    internal class DropBoxAuthorizer : AuthorizerBase, IAuthorizer
    {
        // For user request
        private static readonly string AuthorizeUrl = "https://www.dropbox.com/1/oauth2/authorize";
        /// <summary>
        /// The state value goes into the address so it comes back with the redirect; it is
        /// inserted unescaped, like the other values.
        /// </summary>
        private static readonly string AuthorizeUrlTemplate = "{0}?response_type={1}&client_id={2}&redirect_uri={3}&state={4}";
        private static readonly string TokenUrl = "https://api.dropbox.com/1/oauth2/token";
        private static readonly string AuthType = "code";

        //For token request
        private static readonly string GrantTypeValue = "authorization_code";

        public DropBoxAuthorizer() : base(TokenUrl) { }

        /// <summary>
        /// Values are inserted as passed; callers must escape the redirect URL and state
        /// themselves.
        /// </summary>
        protected override string GetAuthorizeUrlInternal(string appKey, string redirectUrl, string state)
        {
            //Build the authorization URL for Dropbox 
            return string.Format(AuthorizeUrlTemplate, AuthorizeUrl, AuthType, appKey, redirectUrl, state);
        }

        protected override NameValueCollection GetTokenRequestParameters(string appKey, string appSecret, string redirectUrl, string code)
        {
            //Build the request parameters collection
            var parameters = new NameValueCollection();
            parameters.Add("code", code);
            parameters.Add("grant_type", GrantTypeValue); //as defined in the Dropbox API, this is a fixed value.
            parameters.Add("client_id", appKey);
            parameters.Add("client_secret", appSecret);
            // Must equal the redirect URL used for the sign-in address, or the code swap is
            // refused.
            parameters.Add("redirect_uri", redirectUrl);

            return parameters;
        }


        /// <summary>
        /// Chooses the serializer from the content type, then turns the service's own token shape
        /// into the common response.
        /// </summary>
        protected override AccessTokenResponse GetResponseObject(Stream stream, string contentType)
        {
            //Create the Serializer based on ContentType
            var serializer = SerializerFactory.CreateSerializer<DropBoxAccessToken>(contentType);

            //Read the response and create an object of the relevant type
            var accessToken = serializer.ReadObject(stream);

            //Return the response 
            return accessToken.AsAccessTokenResponse();
        }
    }
}
