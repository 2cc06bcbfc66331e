using System;
using System.Collections.Specialized;
using System.IO;
using OAuth2Authorizer.Framework;
using OAuth2Authorizer.Serialization;
using System.Runtime.Serialization;

namespace OAuth2Authorizer.WordPress
{
    internal class WordPressAuthorizer : AuthorizerBase, IAuthorizer
    {
        // It defines to which site user wants to be redirected.

        static readonly string AuthorizeUrl = "https://public-api.wordpress.com/oauth2/authorize";
        /// <summary>
        /// The state value goes into the address so it comes back with the redirect.
        /// </summary>
        static readonly string AuthorizeUrlTemplate = "{0}?response_type={1}&client_id={2}&redirect_uri={3}&state={4}";
        static readonly string AuthType = "code";

        // For token request
        static readonly string TokenUrl = "https://public-api.wordpress.com/oauth2/token";
        static readonly string GrantTypeValue = "authorization_code";

        public WordPressAuthorizer() : base(TokenUrl) { }

        /// <summary>
        /// Values go into the address exactly as passed; a redirect URL holding '&amp;' or '?' must
        /// be escaped by the caller or it splits into extra query parameters.
        /// </summary>
        protected override string GetAuthorizeUrlInternal(string appKey, string redirectUrl, string state)
        {
            // Build the authorization URL for WordPress
            return String.Format(AuthorizeUrlTemplate, AuthorizeUrl, AuthType, appKey, redirectUrl, state);
        }

        protected override NameValueCollection GetTokenRequestParameters(string appKey, string appSecret, string redirectUrl, string code)
        {
            // Build the request parameters collection
            var parameters = new NameValueCollection();
            parameters.Add("code", code);
            // The redirect_uri sent here must match the one used when building the sign-in
            // address, or the service refuses to swap the code.
            parameters.Add("grant_type", GrantTypeValue); // as defined in the WordPress API, this is a fixed value.
            parameters.Add("client_id", appKey);
            parameters.Add("client_secret", appSecret);
            parameters.Add("redirect_uri", redirectUrl);

            return parameters;
        }

        /// <summary>
        /// The serializer is picked from the reply's content type, so a reply in a form the factory
        /// does not handle never reaches the conversion below.
        /// </summary>
        protected override AccessTokenResponse GetResponseObject(Stream stream, string contentType)
        {
            //Create the Serializer based on ContentType
            var serializer = SerializerFactory.CreateSerializer<WordPressAccessToken>(contentType);

            //Read the response and create an object of the relevant type
            var accessToken = serializer.ReadObject(stream);

            //Return the response 
            return accessToken.AsAccessTokenResponse();
        }
    }
    
    [DataContract]
    internal class WordPressAccessToken
    {
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        [DataMember(Name = "blog_id")]
        public string BlogId { get; set; }

        [DataMember(Name = "blog_url")]
        public string BlogUrl { get; set; }

        [DataMember(Name = "token_type")]
        public string TokenType { get; set; }

        public AccessTokenResponse AsAccessTokenResponse()
        {
            // Blog id and blog URL have no fixed place in the common token form, so they travel in
            // ResponseTokens under the service's own key names.
            var response = new AccessTokenResponse(this.AccessToken, this.TokenType);
            response.ResponseTokens.Add("blog_id", this.BlogId);
            response.ResponseTokens.Add("blog_url", this.BlogUrl);

            return response;
        }
    }
}
