/*
 * Token reply contract for one provider holding only token and expiry; the converter leaves the
 * token type empty and puts the expiry under "expires" in ResponseTokens.
 */
using System.Runtime.Serialization;

namespace OAuth2Authorizer.StackExchange
{
    [DataContract]
    internal class StackExchangeAccessToken
    {
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }
        [DataMember(Name = "expires")]
        public string Expires { get; set; }

        public AccessTokenResponse AsAccessTokenResponse()
        {
            var response = new AccessTokenResponse(AccessToken, string.Empty);
            response.ResponseTokens.Add("expires", Expires);
            return response;
        }
    }
}
