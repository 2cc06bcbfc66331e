/*
 * Holds a Dropbox token reply, mapped by its data-member names, and turns it into the common
 * AccessTokenResponse.
 */
using System;
using System.Runtime.Serialization;

namespace OAuth2Authorizer.DropBox
{
    [DataContract]
    internal class DropBoxAccessToken
    {
        [DataMember(Name="access_token")]
        public string AccessToken { get; set; }

        [DataMember(Name="uid")]
        public string Uid { get; set; }
        
        [DataMember(Name="token_type")]
        public string TokenType { get; set; }

        public AccessTokenResponse AsAccessTokenResponse()
        {
            //Convert the DropBoxAccessToken response to the common AccessToken response
            var response = new AccessTokenResponse(this.AccessToken, this.TokenType);
            // The common response has no slot for the Dropbox user id, so it is passed on under
            // the "uid" key.
            response.ResponseTokens.Add("uid", this.Uid);
            return response;
        }
    }
}
