/*
 * Authorizer driven by settings that AuthorizerBuilder fills in: format strings for the authorize
 * URL and token form, the two endpoints, and a reply type emitted at run time. The token form is
 * formatted, then parsed back into a collection for the base class to post. The reply is read as
 * ResponseType and converted through the AsAccessTokenResponse method emitted onto it.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Serialization.Json;
using System.Web;
using OAuth2Authorizer.Serialization;

namespace OAuth2Authorizer.Framework
{
    internal class GenericAuthorizer : AuthorizerBase, IAuthorizer
    {
        internal string AuthorizeUrl { get; set; }
        internal string AuthorizeUrlTemplate { get; set; }
        internal bool UseState { get; set; }
        internal string TokenRequestTemplate { get; set; }
        internal string TokenUrl
        {
            get { return _tokenUrl; }
            set { _tokenUrl = value; }
        }
        public Type ResponseType { get; set; }

        public GenericAuthorizer() : base(string.Empty)
        {
        }

        protected override string GetAuthorizeUrlInternal(string appKey, string redirectUrl, string state)
        {
            // Without state the template has only three placeholders, so state is dropped.
            if (!UseState)
            {
                return string.Format(AuthorizeUrlTemplate, AuthorizeUrl, appKey, redirectUrl);
            }
            return string.Format(AuthorizeUrlTemplate, AuthorizeUrl, appKey, redirectUrl, state);
        }

        protected override NameValueCollection GetTokenRequestParameters(string appKey, string appSecret, string redirectUrl, string code)
        {
            var serializer = new NameValueCollectionSerializer();
            // Values are URL encoded, so an "&" or "=" inside a value survives being parsed back.
            var formTemplate = string.Format(TokenRequestTemplate, HttpUtility.UrlEncode(appKey), HttpUtility.UrlEncode(appSecret), HttpUtility.UrlEncode(redirectUrl), HttpUtility.UrlEncode(code));
            return serializer.GetCollection(formTemplate);
        }

        protected override AccessTokenResponse GetResponseObject(Stream stream, string contentType)
        {
            // CreateSerializer<T> needs a compile-time T, so it is closed over ResponseType by
            // reflection; ResponseType must be set first, or MakeGenericMethod throws.
            MethodInfo factory = typeof(SerializerFactory).GetMethod("CreateSerializer");
            MethodInfo generic = factory.MakeGenericMethod(ResponseType);
            dynamic serializer = generic.Invoke(null, new object[] { contentType });
            // dynamic binds ReadObject and the emitted AsAccessTokenResponse at run time, since
            // neither is known to the compiler here.
            var accessToken = serializer.ReadObject(stream);
            return accessToken.AsAccessTokenResponse();
        }
    }
}
