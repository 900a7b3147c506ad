// Stand-in for the maker's analytics service (TCPAnalyticsSDK). It takes the events that the
// libraries send and sends nothing.
using TCPAnalyticsSDK.src.model;

namespace TCPAnalyticsSDK
{
    public static class TCPAnalytics
    {
        public static void SendInitEvent(string className, GAParameters parameters)
        {
        }

        public static void SendMethodEvent(string methodName, GAParameters parameters)
        {
        }

        public static void SendExceptionEvent(string methodName, ExceptionParameters parameters)
        {
        }
    }
}

namespace TCPAnalyticsSDK.src.model
{
    public class GAParameters
    {
        public string ProductName { get; set; }
        public string ClientName { get; set; }
        public string ClientVersion { get; set; }
        public string ApplicationId { get; set; }
    }

    public class ExceptionParameters : GAParameters
    {
        public ExceptionParameters(GAParameters parameters)
        {
            ProductName = parameters.ProductName;
            ClientName = parameters.ClientName;
            ClientVersion = parameters.ClientVersion;
            ApplicationId = parameters.ApplicationId;
        }

        public string ExceptionMessage { get; set; }
    }
}
