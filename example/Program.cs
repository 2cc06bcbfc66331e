using System;
using OAuth2Authorizer;
using OAuth2Authorizer.Stubs;

// Signs in to one built-in service (GitHub when no name is given) against the stand-in for the
// services' token endpoints in stubs/.
var service = args.Length > 0 ? Enum.Parse<BuiltInAuthorizers>(args[0], true) : BuiltInAuthorizers.GitHub;
using var standIn = new TokenEndpointStandIn();
LoopbackRedirect.Register(standIn);

IAuthorizer authorizer = AuthorizerBuilder.Create(service);
Console.WriteLine("Sign-in address: " + authorizer.GetAuthorizeUrl("my-app-key", "http://localhost/callback", "xyz"));

var token = authorizer.GetAccessToken("my-app-key", "my-app-secret", "http://localhost/callback", "code-from-redirect");
Console.WriteLine("AccessToken:  " + token.AccessToken);
Console.WriteLine("TokenType:    " + token.TokenType);
Console.WriteLine("ExpiresIn:    " + token.ExpiresIn);
Console.WriteLine("RefreshToken: " + token.RefreshToken);
foreach (string key in token.ResponseTokens)
    Console.WriteLine("{0}: {1}", key, token.ResponseTokens[key]);
