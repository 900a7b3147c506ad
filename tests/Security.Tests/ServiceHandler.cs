using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Brimeto.ID;
using IdentityServer;

namespace Security.Tests
{
    /// <summary>
    /// The caller's own storage, in memory.
    /// </summary>
    class DictionaryStorage : Dictionary<string, string>, IPersistantStorage
    {
        public void SetItem(string key, string value) => this[key] = value;
        public string GetItem(string key) => this[key];
        public void RemoveItem(string key) => Remove(key);
    }

    /// <summary>
    /// A UI thread's context while that thread is blocked: what is posted to it does not run.
    /// </summary>
    class BlockedUiContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback callback, object state) { }

        /// <summary>
        /// Runs the function on a thread of its own with this context, as on a UI thread.
        /// </summary>
        public static Task<T> Run<T>(Func<T> function)
        {
            return Task.Factory.StartNew(() =>
            {
                SetSynchronizationContext(new BlockedUiContext());
                return function();
            }, TaskCreationOptions.LongRunning);
        }
    }

    /// <summary>
    /// Hands each request to the sign-in stand-in's endpoints in process, which compute its answer.
    /// </summary>
    class ServiceHandler : HttpMessageHandler
    {
        public const string Issuer = "http://id.test";
        public readonly SignInService Service = new SignInService("ada@example.com", "Ada", "Lovelace", "http://pictures.test/ada.png");
        public HttpRequestMessage LastRequest;

        public static FixedEndpointProvider Endpoints(string issuer = Issuer)
        {
            return new FixedEndpointProvider(productName: null)
                .WithAuthorizationEndpoint(new Uri(issuer + "/authorize"))
                .WithTokenEndpoint(new Uri(issuer + "/token"))
                .WithTokenRevocationEndpoint()
                .WithEndSessionEndpoint(new Uri(issuer + "/logout"))
                .WithJWKSEndpoint(new Uri(issuer + "/jwks"))
                .WithUserInfoEndpoint(new Uri(issuer + "/userinfo"))
                .WithDeviceAuthorizationEndpoint(new Uri(issuer + "/device_authorization"));
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// What a browser gets from a GET: the redirect's location.
        /// </summary>
        public Uri Browse(string url)
        {
            var reply = Service.Handle("GET", new Uri(url), null, null);
            return reply.Location == null ? null : new Uri(reply.Location);
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            LastRequest = request;
            var body = request.Content == null ? null : await request.Content.ReadAsStringAsync();
            var reply = Service.Handle(request.Method.Method, request.RequestUri, request.Headers.Authorization?.ToString(), body);
            return new HttpResponseMessage((HttpStatusCode)reply.Status) { Content = new StringContent(reply.Json ?? "") };
        }
    }
}
