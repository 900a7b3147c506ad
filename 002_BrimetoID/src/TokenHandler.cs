/*
 * Sets a Bearer Authorization header on each outgoing request from the token provider, asking it
 * anew for every request, then passes the request down the handler chain.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Brimeto.ID
{
    /// <summary>
    /// Sets "Authorization: Bearer" on each request from the token provider.
    /// </summary>
    public class TokenHandler : DelegatingHandler
    {
        private readonly ITokenProvider _tokenProvider;

        public TokenHandler(ITokenProvider tokenProvider)
        {
            _tokenProvider = tokenProvider;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // When the provider gives null, as RefreshableTokenProvider does with no user signed
            // in, the header is still "Bearer", with no token.
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await _tokenProvider.RetrieveToken());
            return await base.SendAsync(request, cancellationToken);
        }
    }
}
