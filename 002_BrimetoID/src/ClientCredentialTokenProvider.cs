/*
 * Obtains access tokens through the OAuth client credentials grant and caches one token together
 * with its expiry time. RetrieveToken compares that expiry with the injected clock. Once it has
 * passed, RefreshToken posts the scopes to the token endpoint with Basic authentication built from
 * key and secret, then stores the new token and expiry. The internal constructor lets a message
 * handler and clock be substituted. Refresh failures are reported through TCPAnalytics and
 * rethrown wrapped.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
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
    public class ClientCredentialTokenProvider : ITokenProvider
    {
        private readonly IEndpointProvider _endpointProvider;
        private readonly string _consumerKey;
        private readonly string _consumerSecret;

        private List<string> _scopes;

        private string _accessToken;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first RetrieveToken always refreshes.
        /// </summary>
        private DateTime _tokenExpiry;

        private HttpMessageHandler _messageHandler;
        /// <summary>
        /// Defaults to DateTime.UtcNow; the expiry check and the new expiry both use it, so a
        /// substituted clock controls both.
        /// </summary>
        private Func<DateTime> _timeProvider;

        private GAParameters _gaParameters = new GAParameters();

        public ClientCredentialTokenProvider(IEndpointProvider endpointProvider, string consumerKey, string consumerSecret, string productName = null)
        {
            _endpointProvider = endpointProvider;
            _consumerKey = consumerKey;
            _consumerSecret = consumerSecret;
            _tokenExpiry = DateTime.MinValue;
            _scopes = new List<string>();

            _messageHandler = new HttpClientHandler();
            _timeProvider = () => DateTime.UtcNow;
            this._gaParameters.ProductName = productName;
            this._gaParameters.ClientName = GetType().Assembly.GetName().Name;
            this._gaParameters.ClientVersion = GetType().Assembly.GetName().Version.ToString();
            this._gaParameters.ApplicationId = consumerKey;
            TCPAnalytics.SendInitEvent(GetType().Name, this._gaParameters);
        }

        /// <summary>
        /// Appends to the list; with no scopes, the request still sends scope with an empty value.
        /// </summary>
        public ClientCredentialTokenProvider WithScopes(IEnumerable<string> scopes)
        {
            _scopes.AddRange(scopes);
            return this;
        }

        public async Task<string> RetrieveToken()
        {
            await new SynchronizationContextRemover();
            TCPAnalytics.SendMethodEvent("RetrieveToken",this._gaParameters);
            // A token is reused until its expiry instant has strictly passed, with no margin; a
            // token with expires_in 3600 fetched at time T is still returned at exactly T plus one
            // hour.
            if (_tokenExpiry < _timeProvider())
            {
                await RefreshToken();
            }

            return _accessToken;
        }

        private async Task<bool> RefreshToken()
        {
            await new SynchronizationContextRemover();

            try
            {
                // Key and secret are joined with ":" and UTF-8 encoded before Base64, as HTTP
                // Basic authentication expects.
                var convertedString = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{_consumerKey}:{_consumerSecret}"));
                var authString = $"Basic {convertedString}";
                // Passing false keeps _messageHandler undisposed, so each refresh can reuse it.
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
                    client.DefaultRequestHeaders.Add("Authorization", authString);

                    var content = new List<KeyValuePair<string, string>>();
                    content.Add(new KeyValuePair<string, string>("grant_type", "client_credentials"));
                    content.Add(new KeyValuePair<string, string>("scope", string.Join(" ", _scopes)));

                    var encodedContent = new FormUrlEncodedContent(content);
                    var endpoint = await _endpointProvider.RetrieveTokenEndpoint();
                    using (var response = await client.PostAsync(endpoint.AbsoluteUri, encodedContent))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            // Only the status goes into this message, not the response body; the
                            // catch below reports it and wraps it.
                            throw new Exception($"Returned: {(int)response.StatusCode} {response.StatusCode.ToString()}");
                        }

                        var tokenResponse = JObject.Parse(await response.Content.ReadAsStringAsync()).ToObject<TokenResponse>();
                        _accessToken = tokenResponse.access_token;
                        // Expiry counts from when the response is read, so the time the request
                        // took is not subtracted.
                        _tokenExpiry = _timeProvider().AddSeconds(tokenResponse.expires_in);

                        return true;
                    }
                }
            }catch(Exception e)
            {
                ExceptionParameters parameters = new ExceptionParameters(this._gaParameters);
                parameters.ExceptionMessage = e.Message;
                TCPAnalytics.SendExceptionEvent("RefreshToken", parameters);
                throw new Exception("Unable to refresh token", e);
            }
        }

        /// <summary>
        /// Chains to the public constructor, which still sends the init event and creates an
        /// HttpClientHandler that is then replaced; a null timeProvider keeps the UtcNow clock.
        /// </summary>
        internal ClientCredentialTokenProvider(IEndpointProvider endpointProvider, string consumerKey, string consumerSecret, HttpMessageHandler messageHandler, Func<DateTime> timeProvider = null)
            : this(endpointProvider, consumerKey, consumerSecret)
        {
            _messageHandler = messageHandler;
            if (timeProvider != null)
            {
                _timeProvider = timeProvider;
            }
        }
    }
}
