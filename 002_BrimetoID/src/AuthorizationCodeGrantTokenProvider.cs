/*
 * Drives the OAuth authorization code flow for one client. GetOAuthRedirect builds the sign-in
 * URL. ValidateQuery parses the callback query and hands its code to ValidateCode, which posts it
 * to the token endpoint and stores the returned access, id and refresh tokens. The With methods
 * set scopes, logout target and identity provider before the redirect is built, and
 * GetOAuthLogoutRedirect later builds the sign-out URL. When a code verifier is set, each redirect
 * carries its S256 challenge, and each successful exchange passes a freshly generated verifier to
 * WithProofKeyForCodeExchange. Method calls and failures are reported through TCPAnalytics with
 * the shared _gaParameters.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using TCPAnalyticsSDK;
using TCPAnalyticsSDK.src.model;
using BrimetoCloud.Common;
using BrimetoCloud.Common.Core;

namespace Brimeto.ID
{
    public class AuthorizationCodeGrantTokenProvider : RefreshableTokenProvider<AuthorizationCodeGrantTokenProvider>
    {
        /// <summary>
        /// Sent unchanged as redirect_uri in both the authorization request and the token request,
        /// and the two values must match for the code exchange to succeed.
        /// </summary>
        private readonly string _redirectUrl;
        private string _logoutRedirectUrl;

        /// <summary>
        /// Starts as just "openid" and only grows; WithScopes appends without removing duplicates,
        /// and the list is joined with spaces into one scope value.
        /// </summary>
        private List<string> _scopes;
        /// <summary>
        /// Holds the state from the last query given to ValidateQuery, or null when that query had
        /// none; State exposes it so it can be compared with the value passed to GetOAuthRedirect.
        /// </summary>
        private string _state;
        private string _identityProvider;

        public AuthorizationCodeGrantTokenProvider(IEndpointProvider endpointProvider, string consumerKey, string redirectUrl, string productName = null)
            : base(endpointProvider, consumerKey, productName)
        {
            _redirectUrl = redirectUrl;
            _scopes = new List<string>
            {
                "openid"
            };
            // The Uri constructor chains here, so both public constructors send the init event
            // once; the internal constructor below sends none.
            TCPAnalytics.SendInitEvent(GetType().Name, this._gaParameters);
        }

        /// <summary>
        /// Chains to the string constructor, which sends the init event.
        /// </summary>
        public AuthorizationCodeGrantTokenProvider(IEndpointProvider endpointProvider, string consumerKey, Uri redirectUri, string productName = null) : this(endpointProvider, consumerKey, redirectUri.AbsoluteUri, productName)
        {
        }

        /// <summary>
        /// Returns this so calls chain; for example WithScopes(new[] { "profile" }) makes the scope
        /// value "openid profile".
        /// </summary>
        public AuthorizationCodeGrantTokenProvider WithScopes(IEnumerable<string> scopes)
        {
            _scopes.AddRange(scopes);
            return this;
        }

        public AuthorizationCodeGrantTokenProvider WithLogoutRedirect(string logoutRedirectUrl)
        {
            _logoutRedirectUrl = logoutRedirectUrl;
            return this;
        }

        public AuthorizationCodeGrantTokenProvider WithLogoutRedirect(Uri logoutRedirectUri)
        {
            return WithLogoutRedirect(logoutRedirectUri.AbsoluteUri);
        }

        public AuthorizationCodeGrantTokenProvider WithIdentityProvider(string identityProvider)
        {
            _identityProvider = identityProvider;
            return this;
        }

        public string State => _state;

        public virtual async Task<string> GetOAuthRedirect(string state = null)
        {
            await new SynchronizationContextRemover();
            TCPAnalytics.SendMethodEvent("GetOAuthRedirect", this._gaParameters);
            try
            {
                var query = new Dictionary<string, string>
                {
                    {"response_type", "code"},
                    {"scope", string.Join(" ", _scopes)},
                    {"client_id", _consumerKey},
                    {"redirect_uri", _redirectUrl}
                };
                // A null state leaves the state parameter out entirely, while an empty string is
                // still sent as "state=".
                if (state != null)
                {
                    query["state"] = state;
                }

                if (_identityProvider != null)
                {
                    query["identity_provider"] = _identityProvider;
                }

                // The challenge is derived from the current verifier with S256; the verifier
                // itself is only sent later, by ValidateCode.
                if (!string.IsNullOrEmpty(_codeVerifier))
                {
                    query.Add("code_challenge_method", "S256");
                    query.Add("code_challenge", _GenerateCodeChallenge(_codeVerifier));
                }

                var endpoint = await _endpointProvider.RetrieveAuthorizationEndpoint();
                // Setting Query replaces any query the authorization endpoint already had, and
                // only values are escaped, so scopes openid and profile become
                // scope=openid%20profile.
                var uri = new UriBuilder(endpoint)
                {
                    Query = string.Join("&", query.Select(kvp => kvp.Key + "=" + Uri.EscapeDataString(kvp.Value)))
                };

                return uri.Uri.AbsoluteUri;
            }
            catch(Exception e)
            {
                // Any failure, including one from the endpoint lookup, is reported once and
                // rethrown wrapped, with the cause as inner exception.
                ExceptionParameters parameters = new ExceptionParameters(this._gaParameters);
                parameters.ExceptionMessage = e.Message;
                TCPAnalytics.SendExceptionEvent("GetOAuthRedirect", parameters);
                throw new Exception("Unable to return OAuth redirect", e);
            }
        }

        /// <summary>
        /// Accepts the raw callback query with or without a leading "?"; state is recorded before
        /// the exchange, so State reflects this callback even if the exchange then fails.
        /// </summary>
        public async Task<bool> ValidateQuery(string query)
        {
            TCPAnalytics.SendMethodEvent("ValidateQuery", this._gaParameters);
            var result = new Dictionary<string, string>();
            // A leading "?" is optional; each pair is split on its first "=", so the value keeps
            // any "=" of its own.
            foreach (var pair in query.TrimStart('?').Split('&'))
            {
                // A pair with no "=" splits into one element, so First and Last are the same and
                // the key maps to itself.
                var kvp = pair.Split(new[] { '=' }, 2);
                // A repeated key throws from Dictionary.Add.
                result.Add(kvp.First(), Uri.UnescapeDataString(kvp.Last()));
            }

            if (result.ContainsKey("state"))
            {
                _state = result["state"];
            }
            else
            {
                _state = null;
            }

            // A query without a code key throws KeyNotFoundException here, before any request is
            // made.
            return await ValidateCode(result["code"]);
        }

        public virtual async Task<bool> ValidateCode(string code)
        {
            await new SynchronizationContextRemover();
            TCPAnalytics.SendMethodEvent("ValidateCode", this._gaParameters);
            try
            {
                // Passing false keeps the shared _messageHandler alive when this client is
                // disposed, so later calls can reuse it.
                using (var client = new HttpClient(_messageHandler, false))
                {
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.SetUserAgentHeader(this._gaParameters.ClientName, this._gaParameters.ClientVersion);
                    client.SetUserAgentHeader("(net-sdk)");
                    if (!string.IsNullOrEmpty(this._gaParameters.ProductName))
                    {
                        client.SetUserAgentHeader("(" + this._gaParameters.ProductName + ")");
                    }
                    // Basic authentication is added only when a consumer secret is set; client_id
                    // travels in the form body either way.
                    if (!string.IsNullOrEmpty(_consumerSecret))
                    {
                        var convertedString = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{_consumerKey}:{_consumerSecret}"));
                        var authString = $"Basic {convertedString}";
                        client.DefaultRequestHeaders.Add("Authorization", authString);
                    }

                    var content = new List<KeyValuePair<string, string>>();
                    content.Add(new KeyValuePair<string, string>("grant_type", "authorization_code"));
                    content.Add(new KeyValuePair<string, string>("client_id", _consumerKey));
                    content.Add(new KeyValuePair<string, string>("tenantDomain", "brimeto.com"));
                    content.Add(new KeyValuePair<string, string>("code", code));
                    content.Add(new KeyValuePair<string, string>("redirect_uri", _redirectUrl));
                    string newCodeVerifier = null;
                    // With a verifier set, the one request proves the old verifier and also
                    // registers the challenge of a newly generated one.
                    if (!string.IsNullOrEmpty(_codeVerifier))
                    {
                        content.Add(new KeyValuePair<string, string>("code_verifier", _codeVerifier));

                        newCodeVerifier = GenerateCodeVerifier();
                        content.Add(new KeyValuePair<string, string>("code_challenge_method", "S256"));
                        content.Add(new KeyValuePair<string, string>("code_challenge", _GenerateCodeChallenge(newCodeVerifier)));
                    }

                    var encodedContent = new FormUrlEncodedContent(content);
                    var endpoint = await _endpointProvider.RetrieveTokenEndpoint();
                    using (var response = await client.PostAsync(endpoint.AbsoluteUri, encodedContent))
                    {
                        // A non-success status throws inside the try, so the outer catch reports
                        // it a second time and wraps it; the caller sees "Unable to validate code"
                        // with this status and body text as the inner message.
                        if (!response.IsSuccessStatusCode)
                        {
                            var message = $"Returned: {(int) response.StatusCode} {response.StatusCode.ToString()} {await response.Content.ReadAsStringAsync()}";
                            ExceptionParameters parameters = new ExceptionParameters(this._gaParameters);
                            parameters.ExceptionMessage = message.TrimEnd();
                            TCPAnalytics.SendExceptionEvent("ValidateCode",parameters);
                            throw new Exception(message.TrimEnd());
                        }

                        var tokenResponse = JObject.Parse(await response.Content.ReadAsStringAsync()).ToObject<TokenResponse>();
                        // Expiry counts from local UTC time when the response is read; an
                        // expires_in of 3600 means one hour after that moment.
                        WithAccessToken(tokenResponse.access_token, DateTime.UtcNow.AddSeconds(tokenResponse.expires_in))
                            .WithIdToken(tokenResponse.id_token)
                            .WithRefreshToken(tokenResponse.refresh_token);

                        // The new verifier is handed on only after a successful response, so a
                        // failed exchange leaves the old one in place.
                        if (newCodeVerifier != null)
                        {
                            WithProofKeyForCodeExchange(newCodeVerifier);
                        }

                        return true;
                    }
                }
            }catch(Exception e)
            {
                ExceptionParameters parameters = new ExceptionParameters(this._gaParameters);
                parameters.ExceptionMessage = e.Message;
                TCPAnalytics.SendExceptionEvent("ValidateCode", parameters);
                throw new Exception("Unable to validate code", e);
            }
        }

        public virtual async Task<string> GetOAuthLogoutRedirect(string state = null)
        {
            await new SynchronizationContextRemover();
            TCPAnalytics.SendMethodEvent("GetOAuthLogoutRedirect", this._gaParameters);
            var endpoint = (await _endpointProvider.RetrieveEndSessionEndpoint()).AbsoluteUri;
            // An end-session endpoint ending in "/commonauth" gets a different logout form built
            // from the consumer key, which needs no id token and ignores state.
            if (endpoint.EndsWith("/commonauth"))
            {
                // _logoutRedirectUrl must have been set through WithLogoutRedirect first, as
                // Uri.EscapeDataString throws on null.
                return endpoint + "?commonAuthLogout=true&type=samlsso&relyingParty=" + Uri.EscapeDataString(this._consumerKey) + "&commonAuthCallerPath=" + Uri.EscapeDataString(this._logoutRedirectUrl);
            }
            var idToken = _idToken;
            // Any other endpoint gets an OpenID Connect logout URL, which requires an id token to
            // send as id_token_hint.
            if (string.IsNullOrEmpty(idToken))
            {
                var error = "An id_token is required to log out of all applications";
                ExceptionParameters parameters = new ExceptionParameters(this._gaParameters);
                parameters.ExceptionMessage = error;
                TCPAnalytics.SendExceptionEvent("GetOAuthLogoutRedirect", parameters);
                throw new Exception(error);
            }

            var redirect = endpoint + "?id_token_hint=" + Uri.EscapeDataString(idToken) + "&post_logout_redirect_uri=" + Uri.EscapeDataString(this._logoutRedirectUrl);
            if (state != null)
            {
                redirect += "&state=" + Uri.EscapeDataString(state);
            }
            return redirect;
        }

        /// <summary>
        /// Takes the secret and message handler directly, passes no product name and sends no init
        /// event, unlike the public constructors.
        /// </summary>
        internal AuthorizationCodeGrantTokenProvider(IEndpointProvider endpointProvider, string consumerKey, string consumerSecret, string redirectUrl, HttpMessageHandler messageHandler)
            : base(endpointProvider, consumerKey, null)
        {
            WithConsumerSecret(consumerSecret);
            _redirectUrl = redirectUrl;
            _scopes = new List<string> { "openid" };
            _messageHandler = messageHandler;
        }
    }
}
