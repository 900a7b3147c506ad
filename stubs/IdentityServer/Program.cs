// Stand-in for the sign-in service: starts it on 127.0.0.1 and serves until stopped.
using System;
using System.Threading;

namespace IdentityServer
{
    class Program
    {
        /// <summary>
        /// IdentityServer.exe PORT EMAIL GIVEN_NAME FAMILY_NAME PICTURE_URL [CLIENT_ID:SECRET ...]
        /// </summary>
        static void Main(string[] args)
        {
            if (args.Length < 5)
            {
                Console.Error.WriteLine("usage: IdentityServer.exe PORT EMAIL GIVEN_NAME FAMILY_NAME PICTURE_URL [CLIENT_ID:SECRET ...]");
                Environment.Exit(2);
            }
            var service = new SignInService(args[1], args[2], args[3], args[4]);
            for (var i = 5; i < args.Length; i++)
            {
                var client = args[i].Split(new[] { ':' }, 2);
                service.ClientSecrets[client[0]] = client[1];
            }
            var server = new SignInServer(service, int.Parse(args[0]));
            foreach (var endpoint in new[] { "authorize", "token", "device_authorization", "device", "revoke", "logout", "jwks", "userinfo" })
            {
                Console.WriteLine($"{endpoint}: {server.BaseAddress}/{endpoint}");
            }
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
