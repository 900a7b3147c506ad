// Stand-in for the maker's common package (BrimetoCloud.Common), which is not served.
using System.Net.Http;
using System.Net.Http.Headers;

namespace BrimetoCloud.Common.Core
{
    public static class HttpClientExtensions
    {
        /// <summary>
        /// Adds a product, "name/version", to the client's User-Agent.
        /// </summary>
        public static void SetUserAgentHeader(this HttpClient client, string name, string version)
        {
            client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue(name, version));
        }

        /// <summary>
        /// Adds a comment, given with its parentheses, to the client's User-Agent.
        /// </summary>
        public static void SetUserAgentHeader(this HttpClient client, string comment)
        {
            client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue(comment));
        }
    }
}
