/*
 * Supplies one fixed token as an ITokenProvider, for callers that already hold a token and need no
 * OAuth exchange.
 */
using System.Threading.Tasks;
using TCPAnalyticsSDK;
using TCPAnalyticsSDK.src.model;
using BrimetoCloud.Common;
using BrimetoCloud.Common.Core;

namespace Brimeto.ID
{
    public class FixedTokenProvider : ITokenProvider
    {
        private readonly string _token;
        private GAParameters _gaParameters = new GAParameters();

        /// <summary>
        /// Sends the same init event as the other providers, with the assembly name and version.
        /// </summary>
        public FixedTokenProvider(string token, string productName = null)
        {
            _token = token;
            _gaParameters.ProductName = productName;
            _gaParameters.ClientName = GetType().Assembly.GetName().Name;
            _gaParameters.ClientVersion = GetType().Assembly.GetName().Version.ToString();
            TCPAnalytics.SendInitEvent(GetType().Name, _gaParameters);
        }

        public async Task<string> RetrieveToken()
        {
            await new SynchronizationContextRemover();
            TCPAnalytics.SendMethodEvent("RetrieveToken", _gaParameters);
            // Returns the constructor's token unchanged on each call.
            return await Task.FromResult(_token);
        }
    }
}
