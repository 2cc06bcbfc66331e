using System;
using System.Collections.Specialized;
using System.Net;
using OAuth2Authorizer.Stubs;
using Xunit;

namespace OAuth2Authorizer.Tests
{
    /// <summary>
    /// One stand-in for the services' token endpoints, and one redirect of the fixed token
    /// addresses to it, for the whole test process.
    /// </summary>
    public class StandInFixture : IDisposable
    {
        public TokenEndpointStandIn StandIn { get; } = new TokenEndpointStandIn();

        public StandInFixture()
        {
            LoopbackRedirect.Register(StandIn);
        }

        public void Dispose()
        {
            StandIn.Dispose();
        }
    }

    public class AuthorizerTests : IClassFixture<StandInFixture>
    {
        private const string Redirect = "http://cb";
        /// <summary>
        /// Custom token addresses are not among the redirected prefixes, so tests build them by
        /// appending a path such as "token" to this base as plain text.
        /// </summary>
        private readonly string _standInUrl;

        public AuthorizerTests(StandInFixture fixture)
        {
            _standInUrl = fixture.StandIn.BaseUrl;
        }

        /// <summary>
        /// Key, secret and redirect are fixed, so only the code varies between calls; passing an
        /// empty code is what the refusal test relies on.
        /// </summary>
        private static AccessTokenResponse Swap(IAuthorizer authorizer, string code = "the-code")
        {
            return authorizer.GetAccessToken("key", "secret", Redirect, code);
        }

        /// <summary>
        /// The expected addresses keep redirect_uri unescaped, and the GitHub and StackExchange
        /// addresses carry no response_type.
        /// </summary>
        [Theory]
        [InlineData(BuiltInAuthorizers.Box, "https://www.box.com/api/oauth2/authorize?response_type=code&client_id=key&redirect_uri=http://cb&state=st")]
        [InlineData(BuiltInAuthorizers.DropBox, "https://www.dropbox.com/1/oauth2/authorize?response_type=code&client_id=key&redirect_uri=http://cb&state=st")]
        [InlineData(BuiltInAuthorizers.GitHub, "https://github.com/login/oauth/authorize?client_id=key&redirect_uri=http://cb&state=st")]
        [InlineData(BuiltInAuthorizers.StackExchange, "https://stackexchange.com/oauth?client_id=key&redirect_uri=http://cb&state=st")]
        [InlineData(BuiltInAuthorizers.WordPress, "https://public-api.wordpress.com/oauth2/authorize?response_type=code&client_id=key&redirect_uri=http://cb&state=st")]
        public void BuiltInSignInAddress(BuiltInAuthorizers service, string expected)
        {
            Assert.Equal(expected, AuthorizerBuilder.Create(service).GetAuthorizeUrl("key", Redirect, "st"));
        }

        [Fact]
        public void BoxSwapFillsExpiryAndRefreshButNotRestrictedTo()
        {
            var token = Swap(AuthorizerBuilder.Create(BuiltInAuthorizers.Box));
            Assert.Equal(64, token.AccessToken.Length);
            Assert.Equal("bearer", token.TokenType);
            Assert.Equal("3600", token.ExpiresIn);
            Assert.Equal(64, token.RefreshToken.Length);
            Assert.NotEqual(token.AccessToken, token.RefreshToken);
            // An empty ResponseTokens means every field of Box's reply was taken into a named
            // property.
            Assert.Empty(token.ResponseTokens);
        }

        [Fact]
        public void DropBoxSwapKeepsUid()
        {
            var token = Swap(AuthorizerBuilder.Create(BuiltInAuthorizers.DropBox));
            Assert.Equal("bearer", token.TokenType);
            Assert.Equal(8, token.ResponseTokens["uid"].Length);
        }

        [Fact]
        public void GitHubSwapKeepsScopeAndTokenDependsOnCode()
        {
            var github = AuthorizerBuilder.Create(BuiltInAuthorizers.GitHub);
            var token = Swap(github);
            Assert.Equal("repo,user", token.ResponseTokens["scope"]);
            // The same code gives the same token twice and another code gives a different one, so
            // the token tracks the code that was sent.
            Assert.Equal(token.AccessToken, Swap(github).AccessToken);
            Assert.NotEqual(token.AccessToken, Swap(github, "other-code").AccessToken);
        }

        [Fact]
        public void StackExchangeSwapReadsPlainTextAsForm()
        {
            var token = Swap(AuthorizerBuilder.Create(BuiltInAuthorizers.StackExchange));
            // The token must decode as Base64 to 32 bytes. TokenType is an empty string rather
            // than null, and the expiry stays under its own "expires" key.
            Assert.Equal(32, Convert.FromBase64String(token.AccessToken).Length);
            Assert.Equal(string.Empty, token.TokenType);
            Assert.Equal("86400", token.ResponseTokens["expires"]);
        }

        [Fact]
        public void WordPressSwapKeepsBlogIdAndUrl()
        {
            var token = Swap(AuthorizerBuilder.Create(BuiltInAuthorizers.WordPress));
            var blogId = token.ResponseTokens["blog_id"];
            Assert.Equal(6, blogId.Length);
            Assert.Equal("http://blog-" + blogId + ".example", token.ResponseTokens["blog_url"]);
        }

        [Fact]
        public void DefaultAuthorizerUsesGivenUrlsAndFillsAccessTokenOnly()
        {
            var authorizer = AuthorizerBuilder.CreateDefault("https://auth.example/authorize", _standInUrl + "token");
            Assert.Equal("https://auth.example/authorize?response_type=code&client_id=key&redirect_uri=http://cb&state=st", authorizer.GetAuthorizeUrl("key", Redirect, "st"));
            var token = Swap(authorizer);
            Assert.Equal(64, token.AccessToken.Length);
            // The default authorizer fills only AccessToken, leaving TokenType and RefreshToken
            // null.
            Assert.Null(token.TokenType);
            Assert.Null(token.RefreshToken);
        }

        [Fact]
        public void BuiltAuthorizerFollowsTemplateAndReadsEmittedType()
        {
            var builder = new AuthorizerBuilder();
            builder.BuildAuthorizeUrlTemplate("https://auth.example/go", "app", "back", "nonce");
            builder.BuildTokenRequest(_standInUrl + "token");
            // The test expects the scope field to surface as TokenType ("read"), while expires_in
            // and refresh_token still appear in ResponseTokens.
            builder.BuildResponseType("access_token", "scope", "expires_in", "refresh_token");
            Assert.Equal("https://auth.example/go?app=key&back=http://cb&nonce=st", builder.Authorizer.GetAuthorizeUrl("key", Redirect, "st"));
            var token = Swap(builder.Authorizer);
            Assert.Equal(64, token.AccessToken.Length);
            Assert.Equal("read", token.TokenType);
            Assert.Equal("3600", token.ResponseTokens["expires_in"]);
            Assert.Equal(64, token.ResponseTokens["refresh_token"].Length);
            var standard = AuthorizerBuilder.CreateDefault("https://auth.example/authorize", _standInUrl + "token");
            // A code containing '+', '/' and '=' yields the same token from both authorizers, so
            // both send the code encoded the same way.
            Assert.Equal(Swap(standard, "a+b/c==").AccessToken, Swap(builder.Authorizer, "a+b/c==").AccessToken);

            var plain = new AuthorizerBuilder();
            plain.BuildAuthorizeUrlTemplate("https://auth.example/go");
            plain.BuildTokenRequest(_standInUrl + "oauth/access_token");
            // Unlike the built-in StackExchange authorizer, this one leaves TokenType null when
            // the plain-text reply carries no token_type.
            plain.BuildResponseType("access_token", "token_type", "expires");
            token = Swap(plain.Authorizer);
            Assert.Equal(32, Convert.FromBase64String(token.AccessToken).Length);
            Assert.Null(token.TokenType);
            Assert.Equal("86400", token.ResponseTokens["expires"]);
        }

        [Fact]
        public void ExtraParametersFollowTheServiceQuery()
        {
            var github = AuthorizerBuilder.Create(BuiltInAuthorizers.GitHub);
            var extra = new NameValueCollection { { "scope", "repo" }, { "allow_signup", "false" } };
            // Extra parameters follow state in the order they were added, unescaped. An empty
            // collection adds nothing, not even a trailing '&'.
            Assert.Equal("https://github.com/login/oauth/authorize?client_id=key&redirect_uri=http://cb&state=st&scope=repo&allow_signup=false", github.GetAuthorizeUrl("key", Redirect, "st", extra));
            Assert.Equal("https://github.com/login/oauth/authorize?client_id=key&redirect_uri=http://cb&state=st", github.GetAuthorizeUrl("key", Redirect, "st", new NameValueCollection()));
        }

        [Fact]
        public void EmptyStateNameLeavesStateOut()
        {
            var builder = new AuthorizerBuilder();
            // An empty state name drops the state parameter even though "st" is passed, while
            // client_id and redirect_uri keep their default names.
            builder.BuildAuthorizeUrlTemplate("https://auth.example/go", stateString: "");
            Assert.Equal("https://auth.example/go?client_id=key&redirect_uri=http://cb", builder.Authorizer.GetAuthorizeUrl("key", Redirect, "st"));
        }

        [Fact]
        public void RefusedSwapThrowsWebException()
        {
            Assert.Throws<WebException>(() => Swap(AuthorizerBuilder.Create(BuiltInAuthorizers.DropBox), ""));
        }

        [Fact]
        public void CreateWithUndefinedServiceThrows()
        {
            // 99 is not a defined BuiltInAuthorizers member. ThrowsAny also accepts subclasses
            // such as ArgumentOutOfRangeException.
            Assert.ThrowsAny<ArgumentException>(() => AuthorizerBuilder.Create((BuiltInAuthorizers)99));
        }
    }
}
