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

        [DataMember(Name = "restricted_to")]
        public string RestrictedTo { get; set; }

        [DataMember(Name = "refresh_token")]
        public string RefreshToken { get; set; }

        public AccessTokenResponse AsAccessTokenResponse()
        {
            // Expiry is kept as the string from the reply, not a number; a missing expires_in
            // leaves it null.
            AccessTokenResponse response = new AccessTokenResponse(this.AccessToken, this.TokenType);
            response.RefreshToken = this.RefreshToken;
            response.ExpiresIn = this.ExpiresIn;
            // Added with the service's key name even when the reply had no restricted_to, so the
            // entry may hold null.
            response.ResponseTokens.Add("restricted_to", this.RestrictedTo);
            return response;
        }
    }
}
