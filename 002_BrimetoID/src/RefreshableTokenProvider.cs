using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using TCPAnalyticsSDK;
using TCPAnalyticsSDK.src.model;
using BrimetoCloud.Common.Core;

namespace Brimeto.ID
{
    /// <summary>
    /// Base of the providers that hold a signed-in user's tokens: returns the access token while it
    /// is unexpired and refreshes it once it has expired. With a persistent storage set, the tokens
    /// are kept there too, so a new provider on the same storage starts signed in.
    /// </summary>
    /// <typeparam name="T">The derived provider, which the fluent setters return.</typeparam>
    public abstract class RefreshableTokenProvider<T> : ITokenProvider where T : RefreshableTokenProvider<T>
    {
        private const string AccessTokenKey = "access_token";
        private const string AccessTokenExpiryKey = "access_token_expiry";
        private const string RefreshTokenKey = "refresh_token";
        private const string IdTokenKey = "id_token";

        protected readonly IEndpointProvider _endpointProvider;
        protected readonly string _consumerKey;
        protected string _consumerSecret;
        protected string _codeVerifier;
        protected string _idToken;
        protected HttpMessageHandler _messageHandler;
        protected GAParameters _gaParameters = new GAParameters();

        private string _accessToken;
        private DateTime _tokenExpiry;
        private string _refreshToken;
        private IPersistantStorage _persistentStorage;

        protected RefreshableTokenProvider(IEndpointProvider endpointProvider, string consumerKey, string productName)
        {
            _endpointProvider = endpointProvider;
            _consumerKey = consumerKey;
            _messageHandler = new HttpClientHandler();
            _gaParameters.ProductName = productName;
            _gaParameters.ClientName = GetType().Assembly.GetName().Name;
            _gaParameters.ClientVersion = GetType().Assembly.GetName().Version.ToString();
            _gaParameters.ApplicationId = consumerKey;
        }

        #region Fluent setters
        public T WithConsumerSecret(string consumerSecret)
        {
            _consumerSecret = consumerSecret;
            return (T)this;
        }

        public T WithAccessToken(string accessToken, DateTime expiry)
        {
            _accessToken = accessToken;
            _tokenExpiry = expiry;
            Store(AccessTokenKey, accessToken);
            Store(AccessTokenExpiryKey, expiry.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));
            return (T)this;
        }

        public T WithIdToken(string idToken)
        {
            _idToken = idToken;
            Store(IdTokenKey, idToken);
            return (T)this;
        }

        public T WithRefreshToken(string refreshToken)
        {
            _refreshToken = refreshToken;
            Store(RefreshTokenKey, refreshToken);
            return (T)this;
        }

        public T WithProofKeyForCodeExchange(string codeVerifier)
        {
            _codeVerifier = codeVerifier;
            return (T)this;
        }

        /// <summary>
        /// Keeps the tokens in the given storage as well; they are read back from it when this
        /// provider holds none.
        /// </summary>
        public T WithPersistentStorage(IPersistantStorage persistentStorage)
        {
            _persistentStorage = persistentStorage;
            return (T)this;
        }
        #endregion

        #region Proof key for code exchange (RFC 7636)
        /// <summary>
        /// A random code verifier: 43 unreserved characters (base64url of 32 random bytes).
        /// </summary>
        public static string GenerateCodeVerifier()
        {
            var bytes = new byte[32];
            using (var random = new RNGCryptoServiceProvider())
            {
                random.GetBytes(bytes);
            }
            return Base64UrlEncoder.Encode(bytes);
        }

        /// <summary>
        /// The S256 challenge of a verifier: base64url, with no padding, of its SHA-256.
        /// </summary>
        protected static string _GenerateCodeChallenge(string codeVerifier)
        {
            using (var sha256 = SHA256.Create())
            {
                return Base64UrlEncoder.Encode(sha256.ComputeHash(Encoding.ASCII.GetBytes(codeVerifier)));
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The access token while it is unexpired; once expired, the one a refresh brings. Null when
        /// there is neither, that is when no user is signed in.
        /// </summary>
        public async Task<string> RetrieveToken()
        {
            await new SynchronizationContextRemover();
            TCPAnalytics.SendMethodEvent("RetrieveToken", _gaParameters);
            LoadFromStorage();
            if (!string.IsNullOrEmpty(_accessToken) && _tokenExpiry > DateTime.UtcNow)
            {
                return _accessToken;
            }
            if (string.IsNullOrEmpty(_refreshToken))
            {
                return null;
            }

            await RefreshToken();
            return _accessToken;
        }

        /// <summary>
        /// The id token, once the tokens are brought up to date.
        /// </summary>
        public async Task<string> RetrieveIdToken()
        {
            await new SynchronizationContextRemover();
            TCPAnalytics.SendMethodEvent("RetrieveIdToken", _gaParameters);
            await RetrieveToken();
            return _idToken;
        }

        /// <summary>
        /// Revokes the refresh token and forgets the access and refresh tokens, here and in the
        /// storage. The id token stays in memory, as the sign-out link still needs it.
        /// </summary>
        public async Task RevokeRefreshToken()
        {
            await new SynchronizationContextRemover();
            TCPAnalytics.SendMethodEvent("RevokeRefreshToken", _gaParameters);
            LoadFromStorage();
            try
            {
                if (!string.IsNullOrEmpty(_refreshToken))
                {
                    var content = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("token", _refreshToken),
                        new KeyValuePair<string, string>("token_type_hint", "refresh_token"),
                        new KeyValuePair<string, string>("client_id", _consumerKey)
                    };
                    await Post(await _endpointProvider.RetrieveTokenRevocationEndpoint(), content);
                }

                _accessToken = null;
                _refreshToken = null;
                _tokenExpiry = DateTime.MinValue;
                if (_persistentStorage != null)
                {
                    foreach (var key in new[] { AccessTokenKey, AccessTokenExpiryKey, RefreshTokenKey, IdTokenKey })
                    {
                        _persistentStorage.RemoveItem(key);
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionParameters parameters = new ExceptionParameters(_gaParameters);
                parameters.ExceptionMessage = e.Message;
                TCPAnalytics.SendExceptionEvent("RevokeRefreshToken", parameters);
                throw new Exception("Unable to revoke refresh token", e);
            }
        }
        #endregion

        #region Private Methods
        private async Task RefreshToken()
        {
            try
            {
                var content = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("grant_type", "refresh_token"),
                    new KeyValuePair<string, string>("client_id", _consumerKey),
                    new KeyValuePair<string, string>("refresh_token", _refreshToken)
                };
                var tokenResponse = JObject.Parse(await Post(await _endpointProvider.RetrieveTokenEndpoint(), content)).ToObject<TokenResponse>();
                WithAccessToken(tokenResponse.access_token, DateTime.UtcNow.AddSeconds(tokenResponse.expires_in));
                // A service that does not rotate them sends no new refresh or id token.
                if (tokenResponse.refresh_token != null)
                {
                    WithRefreshToken(tokenResponse.refresh_token);
                }
                if (tokenResponse.id_token != null)
                {
                    WithIdToken(tokenResponse.id_token);
                }
            }
            catch (Exception e)
            {
                ExceptionParameters parameters = new ExceptionParameters(_gaParameters);
                parameters.ExceptionMessage = e.Message;
                TCPAnalytics.SendExceptionEvent("RefreshToken", parameters);
                throw new Exception("Unable to refresh token", e);
            }
        }

        /// <summary>
        /// Posts a form as this client (Basic client authentication when a secret is set) and
        /// returns the answer's body; a non-success answer throws.
        /// </summary>
        private async Task<string> Post(Uri endpoint, List<KeyValuePair<string, string>> content)
        {
            using (var client = new HttpClient(_messageHandler, false))
            {
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.SetUserAgentHeader(_gaParameters.ClientName, _gaParameters.ClientVersion);
                client.SetUserAgentHeader("(net-sdk)");
                if (!string.IsNullOrEmpty(_gaParameters.ProductName))
                {
                    client.SetUserAgentHeader("(" + _gaParameters.ProductName + ")");
                }
                if (!string.IsNullOrEmpty(_consumerSecret))
                {
                    var convertedString = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{_consumerKey}:{_consumerSecret}"));
                    client.DefaultRequestHeaders.Add("Authorization", $"Basic {convertedString}");
                }

                using (var response = await client.PostAsync(endpoint.AbsoluteUri, new FormUrlEncodedContent(content)))
                {
                    var body = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new Exception($"Returned: {(int)response.StatusCode} {response.StatusCode} {body}".TrimEnd());
                    }
                    return body;
                }
            }
        }

        private void Store(string key, string value)
        {
            if (_persistentStorage == null)
            {
                return;
            }
            if (value == null)
            {
                _persistentStorage.RemoveItem(key);
            }
            else
            {
                _persistentStorage.SetItem(key, value);
            }
        }

        /// <summary>
        /// Reads the tokens back from the storage when this provider holds none.
        /// </summary>
        private void LoadFromStorage()
        {
            if (_persistentStorage == null || _accessToken != null || _refreshToken != null)
            {
                return;
            }
            _accessToken = Load(AccessTokenKey);
            _refreshToken = Load(RefreshTokenKey);
            _idToken = _idToken ?? Load(IdTokenKey);
            var expiry = Load(AccessTokenExpiryKey);
            _tokenExpiry = expiry == null ? DateTime.MinValue : DateTime.Parse(expiry, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        /// <summary>
        /// A stored value, or null for a key that the storage does not hold (EncryptedStorage
        /// throws for those).
        /// </summary>
        private string Load(string key)
        {
            try
            {
                return _persistentStorage.GetItem(key);
            }
            catch
            {
                return null;
            }
        }
        #endregion
    }
}
