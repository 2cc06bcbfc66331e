/*
 * Hands out authorizers three ways: by reflection for a built-in provider, as a DefaultAuthorizer
 * with two endpoints, or step by step for a custom provider. The step-by-step path writes into one
 * GenericAuthorizer and one ResponseTypeBuilder held per instance. BuildAuthorizeUrlTemplate,
 * BuildTokenRequest and BuildResponseType each fill a different part of it, and all three must run
 * before Authorizer is used for a full flow.
 */
using System;
using System.Reflection.Emit;
using OAuth2Authorizer.Framework;

namespace OAuth2Authorizer
{
    public class AuthorizerBuilder
    {
        #region Class statics

        public static IAuthorizer Create(BuiltInAuthorizers builtIn)
        {
            // The enum name is both namespace and class prefix, so a member named Box resolves to
            // OAuth2Authorizer.Box.BoxAuthorizer; a name with no such type gives null and
            // CreateInstance throws.
            var typeName = string.Format("OAuth2Authorizer.{0}.{1}Authorizer", builtIn.ToString(), builtIn.ToString());
            var type = Type.GetType(typeName);
            return (IAuthorizer)Activator.CreateInstance(type);
        }

        public static IAuthorizer CreateDefault(string authorizeUrl, string tokenUrl)
        {
            var authorizer = new DefaultAuthorizer();
            authorizer.AuthorizeUrl = authorizeUrl;
            authorizer.TokenUrl = tokenUrl;
            return authorizer;
        }

        #endregion

        #region Instance methods

        public AuthorizerBuilder()
        {
        }

        public void BuildAuthorizeUrlTemplate(string authorizeUrl, string appKeyString = "client_id", string redirectUrlString = "redirect_uri", string stateString = "state")
        {
            _authorizer.AuthorizeUrl = authorizeUrl;
            // Doubled braces survive this Format as placeholders, so the defaults give
            // {0}?client_id={1}&redirect_uri={2} for GenericAuthorizer to fill later.
            string template = string.Format("{{0}}?{0}={{1}}&{1}={{2}}", appKeyString, redirectUrlString);
            if(!string.IsNullOrEmpty(stateString))
            {
                template += string.Format("&{0}={{3}}", stateString);
                // The {3} placeholder and UseState are set together; an empty stateString leaves
                // UseState unchanged.
                _authorizer.UseState = true;
            }
            _authorizer.AuthorizeUrlTemplate = template;
        }

        public void BuildTokenRequest(string tokenUrl, string appKeyString = "client_id", string appSecretString = "client_secret", string redirectUrlString = "redirect_uri", string codeString = "code")
        {
            _authorizer.TokenUrl = tokenUrl;
            // With defaults: client_id={0}&client_secret={1}&redirect_uri={2}&code={3}, filled in
            // that order by GenericAuthorizer.
            _authorizer.TokenRequestTemplate = string.Format("{0}={{0}}&{1}={{1}}&{2}={{2}}&{3}={{3}}", appKeyString, appSecretString, redirectUrlString, codeString);
        }

        public void BuildResponseType(string accessTokenName, string tokenTypeName, params string[] properties)
        {
            // AccessToken and TokenType must be built first and second, because the emitted
            // converter reads the first two properties by position; extras follow under their own
            // names.
            _builder.BuildType("GenericAccessTokenResponse");
            _builder.BuildProperty("AccessToken", string.IsNullOrEmpty(accessTokenName) ? "access_token" : accessTokenName);
            _builder.BuildProperty("TokenType", string.IsNullOrEmpty(tokenTypeName) ? "token_type" : tokenTypeName);
            foreach (var prop in properties)
                _builder.BuildProperty(prop, prop);
            _builder.BuildConverterMethod();
            _authorizer.ResponseType = _builder.ResponseType;
        }

        private GenericAuthorizer _authorizer = new GenericAuthorizer();
        private ResponseTypeBuilder _builder = new ResponseTypeBuilder();

        public IAuthorizer Authorizer { get { return _authorizer; } }

        #endregion
    }
}
