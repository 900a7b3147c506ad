using System;
using System.Threading.Tasks;
using Brimeto.ID;
using Brimeto.ID.Desktop;

namespace BrimetoIDDesktopExample
{
    /// <summary>
    /// Signs the user in through the browser and a loopback redirect, shows who they are and signs
    /// them out of the service. Usage: BrimetoIDDesktopExample.exe SERVICE_ADDRESS
    /// </summary>
    class Program
    {
        static async Task Main(string[] args)
        {
            var issuer = args[0].TrimEnd('/');
            var endpoints = new FixedEndpointProvider("Example")
                .WithAuthorizationEndpoint(new Uri(issuer + "/authorize"))
                .WithTokenEndpoint(new Uri(issuer + "/token"))
                .WithTokenRevocationEndpoint()
                .WithEndSessionEndpoint(new Uri(issuer + "/logout"))
                .WithJWKSEndpoint(new Uri(issuer + "/jwks"));

            using (var authenticator = new LocalhostAuthenticator(endpoints, "example-desktop", new[] { "profile", "email" }, "Example"))
            {
                Console.WriteLine("Login: " + await authenticator.Login());
                var user = await authenticator.GetUserInfo();
                Console.WriteLine($"User: {user.GivenName} {user.FamilyName} <{user.Email}> (verified: {user.EmailVerified}), id {user.Id}, picture {user.Picture}");
                Console.WriteLine("Logout: " + await authenticator.Logout(singleSignOut: true));
            }
        }
    }
}
