using System;
using System.Threading.Tasks;
using Brimeto.ID;

namespace BrimetoIDExample
{
    /// <summary>
    /// Calls the sign-in service's userinfo API as a client with its own credentials.
    /// Usage: BrimetoIDExample.exe SERVICE_ADDRESS (the service knows example-client:example-secret).
    /// </summary>
    class Program
    {
        static async Task Main(string[] args)
        {
            var issuer = args[0].TrimEnd('/');
            var endpoints = new FixedEndpointProvider("Example").WithTokenEndpoint(new Uri(issuer + "/token"));
            var tokenProvider = new ClientCredentialTokenProvider(endpoints, "example-client", "example-secret", "Example");
            var clientProvider = new BearerTokenHttpClientProvider(tokenProvider, new Uri(issuer + "/"), "Example");

            Console.WriteLine("ClientId: " + clientProvider.ClientId);
            var client = await clientProvider.RetrieveClient();
            Console.WriteLine("userinfo: " + await client.GetStringAsync("userinfo"));
        }
    }
}
