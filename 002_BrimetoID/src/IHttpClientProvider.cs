/*
 * Hands out an HttpClient asynchronously for callers' requests to a service.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Brimeto.ID
{
    public interface IHttpClientProvider
    {
        Task<HttpClient> RetrieveClient();
    }
}
