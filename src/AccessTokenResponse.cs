/*
 * Common result of the token exchange: access token and type, optional expiry and refresh token,
 * and ResponseTokens for provider-specific extras, created empty by the constructor so converters
 * can Add to it directly.
 */
using System.Collections.Specialized;
using System.Runtime.Serialization;

namespace OAuth2Authorizer
{
    [DataContract]
    public class AccessTokenResponse
    {
        /// <summary>
        /// Only this property is a data member, so data contract reading fills just it, from the
        /// access_token key.
        /// </summary>
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }
        public string TokenType { get; set; }
        public string ExpiresIn { get; set; }
        public string RefreshToken { get; set; }
        public NameValueCollection ResponseTokens { get; set; }

        public AccessTokenResponse(string accessToken, string tokenType)
        {
            AccessToken = accessToken;
            TokenType = tokenType;
            ResponseTokens = new NameValueCollection();
        }
    }
}
