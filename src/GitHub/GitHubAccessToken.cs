/*
 * Token reply contract for one provider holding token, scope and type; AsAccessTokenResponse
 * copies token and type and files scope under the "scope" key of ResponseTokens.
 */
using System.Runtime.Serialization;

namespace OAuth2Authorizer.GitHub
{
    [DataContract]
    internal class GitHubAccessToken
    {
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }
        [DataMember(Name = "scope")]
        public string Scope { get; set; }
        [DataMember(Name = "token_type")]
        public string TokenType { get; set; }

        public AccessTokenResponse AsAccessTokenResponse()
        {
            var response = new AccessTokenResponse(AccessToken, TokenType);
            response.ResponseTokens.Add("scope", Scope);
            return response;
        }
    }
}
