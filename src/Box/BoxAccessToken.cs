/*
 * Data contract for one provider's token reply, whose DataMember names map reply keys to
 * properties; AsAccessTokenResponse copies token, type, expiry and refresh token into the common
 * result.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace OAuth2Authorizer.Box
{
    [DataContract]
    internal class BoxAccessToken
    {
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }
        [DataMember(Name = "expires_in")]
        public string ExpiresIn { get; set; }
        [DataMember(Name = "token_type")]
        public string TokenType { get; set; }
        [DataMember(Name = "refresh_token")]
        public string RefreshToken { get; set; }
        [DataMember(Name = "restricted_to")]
        public List<string> RestrictedTo { get; set; }

        /// <summary>
        /// ResponseTokens stays empty; RestrictedTo is not copied.
        /// </summary>
        public AccessTokenResponse AsAccessTokenResponse()
        {
            var tokenResponse = new AccessTokenResponse(AccessToken, TokenType);
            tokenResponse.ExpiresIn = ExpiresIn;
            tokenResponse.RefreshToken = RefreshToken;
            return tokenResponse;
        }
    }
}
