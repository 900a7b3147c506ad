// Stand-in for the maker's common package (BrimetoCloud.Common), which is not served.
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BrimetoCloud.Common.Logging
{
    public interface ILogger
    {
        void Log(string message);
    }

    /// <summary>
    /// Writes to Trace.
    /// </summary>
    public class DefaultLogger : ILogger
    {
        public void Log(string message)
        {
            Trace.WriteLine(message);
        }
    }

    /// <summary>
    /// Logs each request's method and URI, and the status of its answer.
    /// </summary>
    public class LoggingHandler : DelegatingHandler
    {
        private readonly ILogger _logger;

        public LoggingHandler(ILogger logger)
        {
            _logger = logger;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            _logger.Log($"Request: {request.Method} {request.RequestUri}");
            var response = await base.SendAsync(request, cancellationToken);
            _logger.Log($"Response: {(int)response.StatusCode} {response.StatusCode} for {request.Method} {request.RequestUri}");
            return response;
        }
    }
}
