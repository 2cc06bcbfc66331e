/*
 * Shared two-step authorization-code flow: GetAuthorizeUrl builds the page URL the user visits,
 * and GetAccessToken posts the returned code to the token endpoint and parses the reply.
 * Subclasses supply the URL format, the form fields and the reply parsing through three abstract
 * hooks. This class owns the HTTP exchange and the token URL.
 */
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using OAuth2Authorizer.Serialization;

namespace OAuth2Authorizer.Framework
{
    internal abstract class AuthorizerBase : IAuthorizer
    {
        protected string _tokenUrl;

        internal AuthorizerBase(string tokenUrl)
        {
            _tokenUrl = tokenUrl;
        }

        #region IAuthorizer implementation
        /// <summary>
        /// Extras are appended after an '&amp;', so the subclass URL must already hold a query
        /// string; e.g. {scope=repo} turns ...&amp;state=s into ...&amp;state=s&amp;scope=repo.
        /// They are joined without URL encoding.
        /// </summary>
        public string GetAuthorizeUrl(string appKey, string redirectUrl, string state, NameValueCollection parameters = null)
        {
            var url = GetAuthorizeUrlInternal(appKey, redirectUrl, state);

            var nvcSerializer = new NameValueCollectionSerializer();
            var concatenatedParams = nvcSerializer.GetFormEncodedString(parameters);

            if (concatenatedParams.Length > 0)
                url += "&" + concatenatedParams;

            return url;
        }

        public AccessTokenResponse GetAccessToken(string appKey, string appSecret, string redirectUrl, string code)
        {
            var parameters = GetTokenRequestParameters(appKey, appSecret, redirectUrl, code);
            return GetAccessTokenInternal(_tokenUrl, parameters);
        }
        #endregion

        protected abstract string GetAuthorizeUrlInternal(string appKey, string redirectUrl, string state);
        protected abstract NameValueCollection GetTokenRequestParameters(string appKey, string appSecret, string redirectUrl, string code);
        protected abstract AccessTokenResponse GetResponseObject(Stream stream, string contentType);

        #region Helper methods
        /// <summary>
        /// With no parameters the request keeps its default method and sends no body.
        /// </summary>
        private AccessTokenResponse GetAccessTokenInternal(string url, NameValueCollection parameters)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            if (parameters != null && parameters.Count > 0)
            {
                var postData = string.Empty;
                // Each key and value is URL encoded and followed by '&', and the last '&' is then
                // cut, e.g. {code=a b, client_id=x} gives code=a+b&client_id=x.
                parameters.AllKeys.ToList().ForEach(key => { postData += string.Format("{0}={1}&", HttpUtility.UrlEncode(key), HttpUtility.UrlEncode(parameters[key])); });
                postData = postData.Substring(0, postData.Length - 1);
                var bytes = Encoding.UTF8.GetBytes(postData);

                // Length is the UTF-8 byte count, not the character count, and is set before the
                // body stream is opened.
                request.ContentLength = bytes.Length;
                request.ContentType = "application/x-www-form-urlencoded";
                request.Method = "POST";
                request.Accept = "application/json";
                
                using (var writer = new BinaryWriter(request.GetRequestStream()))
                {
                    writer.Write(bytes);
                }
            }

            // Parsing runs inside the using because the response stream closes with the response;
            // HTTP error statuses throw WebException from GetResponse.
            using (var httpResponse = request.GetResponse())
            {
                return GetResponseObject(httpResponse.GetResponseStream(), httpResponse.ContentType);
            }
        }
        #endregion

    }
}
