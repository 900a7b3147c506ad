/*
 * Hands out one shared HttpClient whose requests pass through a LoggingHandler, then a
 * TokenHandler fed by the given token provider, then either the handler set by
 * SetHttpMessageHandler or a new HttpClientHandler. The client is built on the first
 * RetrieveClient call and reused afterwards. Construction reads ClientId, which blocks while a
 * token is fetched and its JWT subject read.
 */
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using TCPAnalyticsSDK;
using TCPAnalyticsSDK.src.model;
using BrimetoCloud.Common.Core;
using BrimetoCloud.Common.Logging;

namespace Brimeto.ID
{
    public class BearerTokenHttpClientProvider : IHttpClientProvider
    {
        private HttpMessageHandler handler;
        private string _clientId;
        private readonly ITokenProvider _tokenProvider;
        private readonly System.Uri _baseAddress;
        private HttpClient _client;
        public ILogger Logger = new DefaultLogger();
        private GAParameters _gaParameters = new GAParameters();

        public BearerTokenHttpClientProvider(ITokenProvider tokenProvider, System.Uri baseAddress, string productName = null)
        {
            _tokenProvider = tokenProvider;
            if (!baseAddress.GetLeftPart(System.UriPartial.Path).EndsWith("/"))
            {
                string lastPathPart = System.IO.Path.GetFileName(baseAddress.LocalPath);
                baseAddress = new System.Uri(baseAddress, new System.Uri(lastPathPart + "/", System.UriKind.Relative));
            }

            _baseAddress = baseAddress;
            this._gaParameters.ProductName = productName;
            this._gaParameters.ClientName = GetType().Assembly.GetName().Name;
            this._gaParameters.ClientVersion = GetType().Assembly.GetName().Version.ToString();
           
            // Reading ClientId here fetches a token synchronously during construction, so a token
            // provider that throws, or a token that is not a JWT, makes the constructor throw.
            this._gaParameters.ApplicationId = ClientId;
            TCPAnalytics.SendInitEvent(GetType().Name, this._gaParameters);
        }

        public async Task<HttpClient> RetrieveClient()
        {
            await new SynchronizationContextRemover();
            if (_client == null)
            {
                var loggingHandler = new LoggingHandler(Logger);
                loggingHandler.InnerHandler = new TokenHandler(_tokenProvider)
                {
                    InnerHandler = handler ?? new HttpClientHandler()
                };
                TCPAnalytics.SendMethodEvent("RetrieveClient",this._gaParameters);
                _client = new HttpClient(loggingHandler)
                {
                    BaseAddress = _baseAddress
                };
                _client.DefaultRequestHeaders.Accept.Clear();
                _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                
                // add commonly used SDK headers
                _client.DefaultRequestHeaders.Add("x-brimetocloud-sdk-variant", "C#");
                _client.DefaultRequestHeaders.Add("x-brimetocloud-sdk-version", this._gaParameters.ClientName+" v"+this._gaParameters.ClientVersion);
            }

            return await Task.FromResult(_client);
        }

        public string ClientId
        {
            get
            {
                // No token provider, or a token without a subject, leaves _clientId null, so the
                // next read tries again.
                if (_clientId == null)
                {
                    _clientId = GetSubjectFromJwtToken().GetAwaiter().GetResult();
                }

                return _clientId;
            }
        }

        private async Task<string> GetSubjectFromJwtToken()
        {
            await new SynchronizationContextRemover();
            if (_tokenProvider != null)
            {
                var tokenHandler = new JwtSecurityTokenHandler();

                var token = await _tokenProvider.RetrieveToken();
                return tokenHandler.ReadJwtToken(token).Subject;

            }
            else
                return null;
        }

        /// <summary>
        /// Takes effect only if called before the first RetrieveClient, since the client and its
        /// handler chain are fixed once built.
        /// </summary>
        public void SetHttpMessageHandler(HttpMessageHandler handler)
        {
            this.handler = handler;
        }
    }
}
