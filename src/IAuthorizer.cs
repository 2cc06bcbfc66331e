/*
 * Two-step contract: build the address the user is sent to, then trade the returned code for an
 * access token.
 */
using System.Collections.Specialized;

namespace OAuth2Authorizer
{
    public interface IAuthorizer
    {
        string GetAuthorizeUrl(string appKey, string redirectUrl, string state, NameValueCollection parameters = null);
        AccessTokenResponse GetAccessToken(string appKey, string appSecret, string redirectUrl, string code);
    }
}
