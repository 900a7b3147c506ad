/*
 * Runs the client side of the OAuth2 device authorization flow and then hands out the tokens it
 * obtained. CreateAuthorization posts the client id and scopes to the device authorization
 * endpoint, and the caller passes the device code it returns to PerformTokenRequest. That method
 * polls the token endpoint until a final status or a timeout, then stores the access, refresh and
 * id tokens with an expiry time. RetrieveToken returns the access token, calling RefreshToken
 * first once that expiry has passed; the refresh reuses the stored refresh token, the client
 * secret and the same scope list.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TCPAnalyticsSDK;
using TCPAnalyticsSDK.src.model;
using BrimetoCloud.Common;
using BrimetoCloud.Common.Core;

namespace Brimeto.ID
{
    /// <summary>
    /// Focusing on the authorization side of the OAuth2 device flow 
    /// DeviceToken refers to the userCode or devicecode from the identity provider
    /// Token refers to the access token or the refresh token from the identity provider
    /// Code refers specifically to an authorization code
    /// <see href="https://docs.microsoft.com/en-us/azure-active-directory/develop/v2-oauth2-device-code">Microsoft Docs Reference</see>
    /// </summary>
    public class DeviceAuthorizationTokenProvider : ITokenProvider
    {
        #region Constructor
        /// <summary>
        /// Fills _gaParameters before SendInitEvent so the init event carries the product name,
        /// assembly name, assembly version and client id; tokens stay null until
        /// PerformTokenRequest succeeds.
        /// </summary>
        public DeviceAuthorizationTokenProvider(IEndpointProvider endpointProvider, string clientId, string productName = null)
        {
            _endpointProvider = endpointProvider;
            _clientId = clientId;
            _scopes = new List<string>();
            // Default handler shared by every HttpClient this instance creates; the internal
            // constructor can replace it.
            _messageHandler = new HttpClientHandler();
            _timeProvider = () => DateTime.UtcNow;
            _gaParameters.ProductName = productName;
            _gaParameters.ClientName = GetType().Assembly.GetName().Name;
            _gaParameters.ClientVersion = GetType().Assembly.GetName().Version.ToString();
            _gaParameters.ApplicationId = _clientId;
            TCPAnalytics.SendInitEvent(GetType().Name, _gaParameters);
        }

        /// <summary>
        /// Chains to the public constructor with no product name, so the init event has already
        /// been sent and the default handler already built before they are replaced here; a null
        /// timeProvider keeps DateTime.UtcNow.
        /// </summary>
        internal DeviceAuthorizationTokenProvider(IEndpointProvider endpointProvider, string consumerKey, HttpMessageHandler messageHandler, Func<DateTime> timeProvider = null)
            : this(endpointProvider, consumerKey)
        {
            _messageHandler = messageHandler;
            if (timeProvider != null) _timeProvider = timeProvider;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The secret is only read by RefreshToken, where it goes into the Basic Authorization
        /// header; without it that header carries "clientId:" with an empty secret part.
        /// </summary>
        public DeviceAuthorizationTokenProvider WithClientSecret(string clientSecret)
        {
            _clientSecret = clientSecret;
            return this;
        }

        /// <summary>
        /// Fluent method for providing which token scopes you need
        /// </summary>
        /// <example>
        /// tokenProvider.WithScopes(new []{ OIDC.Scope.OpenId, OIDC.Scope.Profile, OIDC.Scope.Email, OIDC.Scope.OfflineAccess });
        /// </example>
        /// <param name="scopes">
        /// Certain scopes will give you different claims in your token
        /// </param>
        public DeviceAuthorizationTokenProvider WithScopes(IEnumerable<string> scopes)
        {
            // Appends rather than replaces, so repeated calls accumulate and duplicates are kept;
            // a null argument makes AddRange throw.
            _scopes.AddRange(scopes);
            return this;
        }

        /// <summary>
        /// Create Authorization
        /// </summary>
        /// 
        /// <returns>
        /// The <see cref="Task{DeviceAuthorizationResponse}"/>.
        /// </returns>
        public async Task<DeviceAuthorizationResponse> CreateAuthorization()
        {
            await new SynchronizationContextRemover();
            TCPAnalytics.SendMethodEvent("CreateAuthorization", _gaParameters);
            try
            {
                // disposeHandler is false so disposing this client leaves _messageHandler usable
                // for later requests from the same instance.
                using (var client = new HttpClient(_messageHandler, false))
                {

                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    client.SetUserAgentHeader(_gaParameters.ClientName, _gaParameters.ClientVersion);
                    client.SetUserAgentHeader("(net-sdk)");
                    if (!string.IsNullOrEmpty(_gaParameters.ProductName))
                    {
                        client.SetUserAgentHeader("(" + _gaParameters.ProductName + ")");
                    }
                    // Scopes are joined with single spaces, e.g. {"openid", "profile"} gives
                    // scope=openid profile; with no scopes the value is empty.
                    var authorizationRequestBody = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("client_id", _clientId),
                        new KeyValuePair<string, string>("scope", string.Join(" ", _scopes)),
                    };

                    var encodedContent = new FormUrlEncodedContent(authorizationRequestBody);
                    // The endpoint provider must supply a device authorization Uri, because
                    // AbsoluteUri is read from the result directly.
                    using (var response = await client.PostAsync((await _endpointProvider.RetrieveDeviceAuthorizationEndpoint()).AbsoluteUri, encodedContent))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            // Produces a message such as "Returned: 400 BadRequest"; it is caught
                            // below and wrapped like any other failure.
                            throw new Exception($"Returned: {(int)response.StatusCode} {response.StatusCode.ToString()}");
                        }
                        return JsonConvert.DeserializeObject<DeviceAuthorizationResponse>(await response.Content.ReadAsStringAsync());
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure in the try, including HTTP errors and deserialization errors, is
                // reported as an exception event and rethrown wrapped, with the cause kept as
                // InnerException.
                ExceptionParameters parameters = new ExceptionParameters(_gaParameters);
                parameters.ExceptionMessage = ex.Message;
                TCPAnalytics.SendExceptionEvent("CreateAuthorization", parameters);
                throw new Exception("Unable to create authorization", ex);
            }
        }

        /// <summary>
        /// Perform Token Request
        /// </summary>
        /// <param name="deviceCode">
        /// The deviceCode parameter (from create Authorization) identifies the device the client is requesting tokens for
        /// This is passed back to the End User in the form of a UserCode parameter from create Authorization
        /// </param>
        /// <param name="pollInterval">
        /// Poll Interval, effectively how long in seconds to wait between Token Requests
        /// Default to 5 seconds as suggested by OIDC spec
        /// </param>
        /// <param name="timeout">
        /// Timeout in seconds, default to 180 as suggested by OIDC spec 
        /// When timeout is reached a TimeoutException is thrown, retry with new user Code if needed 
        /// </param>
        /// <param name="onCallback">
        /// pass through parameter to the callback method with the latest status after each polling update
        /// </param>
        /// <param name="cancellationToken">
        /// pass through parameter to the http client (ex. using a timeout)
        /// </param>
        public async Task PerformTokenRequest(string deviceCode,
           int pollInterval = 5,
           int timeout = 180,
           Action<DeviceAuthorizationStatus> onCallback = null,
           CancellationToken cancellationToken = default(CancellationToken))
        {
            await new SynchronizationContextRemover();
            TCPAnalytics.SendMethodEvent("PerformTokenRequest", _gaParameters);
            DeviceAuthorizationStatus status = DeviceAuthorizationStatus.NONE;
            // The timeout is measured from here on DateTime.UtcNow, not on _timeProvider.
            DateTime startTime = DateTime.UtcNow;
            // Only these three statuses end the loop; any other parsed status, NONE included,
            // causes another request.
            while (!(status == DeviceAuthorizationStatus.ACCESS_GRANTED ||
                status == DeviceAuthorizationStatus.ACCESS_DENIED ||
                status == DeviceAuthorizationStatus.CODE_EXPIRED))
            {
                // Checked before each request, so with the defaults of 5 and 180 seconds roughly
                // 36 polls are made before giving up.
                if (DateTime.UtcNow.Subtract(startTime).TotalMilliseconds > TimeSpan.FromSeconds(timeout).TotalMilliseconds)
                {
                    // Thrown outside the try block, so callers receive a bare TimeoutException
                    // rather than the wrapped exception used for other failures.
                    throw new TimeoutException("Perform token request timed out");
                }
                try
                {
                    using (var client = new HttpClient(_messageHandler, false))
                    {

                        client.DefaultRequestHeaders.Accept.Clear();
                        client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                        client.SetUserAgentHeader(_gaParameters.ClientName, _gaParameters.ClientVersion);
                        client.SetUserAgentHeader("(net-sdk)");
                        if (!string.IsNullOrEmpty(_gaParameters.ProductName))
                        {
                            client.SetUserAgentHeader("(" + _gaParameters.ProductName + ")");
                        }
                        // Standard device code grant form; the client secret is not sent here.
                        var permissionCheckRequestBody = new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string, string>("client_id", _clientId),
                            new KeyValuePair<string, string>("grant_type", "urn:ietf:params:oauth:grant-type:device_code"),
                            new KeyValuePair<string, string>("device_code", deviceCode),
                        };

                        var encodedContent = new FormUrlEncodedContent(permissionCheckRequestBody);
                        using (var response = await client.PostAsync((await _endpointProvider.RetrieveTokenEndpoint()).AbsoluteUri, encodedContent, cancellationToken))
                        {

                            if (!response.IsSuccessStatusCode)
                            {
                                // An error body whose error value names a
                                // DeviceAuthorizationStatus member, in any letter case, becomes
                                // the new status and polling goes on unless it is a final one; a
                                // null or unknown error value throws instead.
                                if (!Enum.TryParse(JsonConvert.DeserializeObject<DeviceTokenErrorResponse>(await response.Content.ReadAsStringAsync()).Error,
                                    true,
                                    out status))
                                {
                                    throw new Exception($"Returned: {(int)response.StatusCode} {response.StatusCode.ToString()}");
                                }
                            }
                            else
                            {
                                var responseContent = JsonConvert.DeserializeObject<TokenResponse>(await response.Content.ReadAsStringAsync());
                                status = DeviceAuthorizationStatus.ACCESS_GRANTED;
                                _accessToken = responseContent.access_token;
                                _refreshToken = responseContent.refresh_token;
                                _idToken = responseContent.id_token;
                                // Expiry is now plus expires_in seconds, e.g. expires_in 3600
                                // gives a token treated as valid for one hour.
                                _tokenExpiry = _timeProvider().AddSeconds(responseContent.expires_in);
                            }
                            // Called once per poll with the status from that round, both for
                            // errors that parsed and for the grant.
                            onCallback?.Invoke(status);
                        }
                    }
                    // Passing the token lets cancellation end the wait early; the resulting
                    // cancellation exception is caught below and rethrown wrapped.
                    await Task.Delay((int)TimeSpan.FromSeconds(pollInterval).TotalMilliseconds, cancellationToken);
                }
                catch (Exception ex)
                {
                    ExceptionParameters parameters = new ExceptionParameters(_gaParameters);
                    parameters.ExceptionMessage = ex.Message;
                    TCPAnalytics.SendExceptionEvent("PerformTokenRequest", parameters);
                    throw new Exception("Unable to perform token request", ex);
                }
            }
        }

        /// <summary>
        /// Retrieve the access token for use in your client
        /// </summary>
        /// 
        /// <returns>
        /// The <see cref="Task{String}"/>.
        /// </returns>
        public async Task<string> RetrieveToken()
        {
            await new SynchronizationContextRemover();
            TCPAnalytics.SendMethodEvent("RetrieveToken", _gaParameters);
            // Before a successful PerformTokenRequest, _tokenExpiry is still default(DateTime),
            // earlier than any real clock value, so a refresh is attempted first.
            if (_tokenExpiry < _timeProvider())
            {
                await RefreshToken();
            }

            // Returns whatever the last successful grant or refresh stored.
            return _accessToken;
        }

        /// <summary>
        /// Retrieve the refresh token for use in your client
        /// </summary>
        public string RetrieveRefreshToken()
        {
            TCPAnalytics.SendMethodEvent("RetrieveRefreshToken", _gaParameters);
            return _refreshToken;
        }

        /// <summary>
        /// Retrieve the identify token for use in your client
        /// </summary>
        public string RetrieveIdToken()
        {
            TCPAnalytics.SendMethodEvent("RetrieveIdToken", _gaParameters);
            return _idToken;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Returns true on success and throws a wrapped exception on every failure; RetrieveToken
        /// ignores the return value.
        /// </summary>
        private async Task<bool> RefreshToken()
        {
            await new SynchronizationContextRemover();
            try
            {
                // Client id and secret joined by a colon, then Base64 over their UTF-8 bytes, e.g.
                // "abc" and "xyz" encode "abc:xyz".
                var base64EncodedId = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{_clientId}:{_clientSecret}"));
                using (var client = new HttpClient(_messageHandler, false))
                {

                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    client.SetUserAgentHeader(_gaParameters.ClientName, _gaParameters.ClientVersion);
                    client.SetUserAgentHeader("(net-sdk)");
                    if (!string.IsNullOrEmpty(_gaParameters.ProductName))
                    {
                        client.SetUserAgentHeader("(" + _gaParameters.ProductName + ")");
                    }
                    client.DefaultRequestHeaders.Add("Authorization", $"Basic {base64EncodedId}");

                    var refreshTokenRequestBody = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("grant_type", "refresh_token"),
                        new KeyValuePair<string, string>("scope", string.Join(" ", _scopes)),
                        new KeyValuePair<string, string>("refresh_token", _refreshToken)
                    };

                    var encodedContent = new FormUrlEncodedContent(refreshTokenRequestBody);
                    using (var response = await client.PostAsync((await _endpointProvider.RetrieveTokenEndpoint()).AbsoluteUri, encodedContent))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            throw new Exception($"Returned: {(int)response.StatusCode} {response.StatusCode.ToString()}");
                        }
                        var tokenResponse = JObject.Parse(await response.Content.ReadAsStringAsync()).ToObject<TokenResponse>();
                        _accessToken = tokenResponse.access_token;
                        // Some refresh responses carry no new refresh token; in that case the
                        // existing one is kept for the next refresh.
                        _refreshToken = tokenResponse.refresh_token ?? _refreshToken;
                        // Unlike the refresh token, the id token is overwritten even when the
                        // response leaves it out.
                        _idToken = tokenResponse.id_token;
                        // Resets the expiry checked by RetrieveToken, measured from the refresh
                        // time.
                        _tokenExpiry = _timeProvider().AddSeconds(tokenResponse.expires_in);

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionParameters parameters = new ExceptionParameters(_gaParameters);
                parameters.ExceptionMessage = ex.Message;
                TCPAnalytics.SendExceptionEvent("RefreshToken", parameters);
                throw new Exception("Unable to refresh token", ex);
            }
        }
        #endregion

        #region Private variables
        private readonly IEndpointProvider _endpointProvider;
        private readonly string _clientId;
        private string _clientSecret;
        /// <summary>
        /// Shared by CreateAuthorization and RefreshToken, so both requests send the same scope
        /// string.
        /// </summary>
        private List<string> _scopes;
        private string _accessToken;
        private string _refreshToken;
        private string _idToken;
        /// <summary>
        /// Set by PerformTokenRequest and RefreshToken; read only by RetrieveToken.
        /// </summary>
        private DateTime _tokenExpiry;
        private HttpMessageHandler _messageHandler;
        /// <summary>
        /// Supplies the current time for setting and checking _tokenExpiry.
        /// </summary>
        private Func<DateTime> _timeProvider;
        private GAParameters _gaParameters = new GAParameters();
        #endregion
    }
}
