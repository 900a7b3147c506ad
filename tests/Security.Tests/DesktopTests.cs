using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Brimeto.ID;
using Brimeto.ID.Desktop;
using IdentityServer;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Desktop sign-in end to end, through the sign-in stand-in on a loopback port and the browser
    /// stand-in. BROWSER is the process's own, so these tests run one after another.
    /// </summary>
    public class DesktopTests : IDisposable
    {
        private readonly ServiceHandler _handler = new ServiceHandler();
        private readonly SignInServer _server;
        private readonly string _browser = Path.Combine(RepositoryRoot(), "stubs", "browser");

        public DesktopTests()
        {
            _server = new SignInServer(_handler.Service, ServiceHandler.FreePort());
            Environment.SetEnvironmentVariable("BROWSER", _browser);
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private static string RepositoryRoot()
        {
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(directory, "Security.sln")))
            {
                directory = Path.GetDirectoryName(directory);
            }
            return directory;
        }

        private LocalhostAuthenticator Authenticator()
        {
            return new LocalhostAuthenticator(ServiceHandler.Endpoints(_server.BaseAddress), "desktop", new[] { "profile", "email" });
        }

        /// <summary>
        /// A browser script of the test's own.
        /// </summary>
        private string Script(string body)
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + path).WaitForExit();
            return path;
        }

        /// <summary>
        /// The given line of a file that a browser or URL handler script writes, once it is there.
        /// </summary>
        private static async Task<string> WrittenLine(string path, int line)
        {
            for (var wait = 0; wait < 200 && File.ReadAllLines(path).Length < line; wait++)
            {
                await Task.Delay(50);
            }
            return File.ReadAllLines(path)[line - 1];
        }

        [Fact]
        public async Task LocalhostAuthenticator_LogsInThroughTheBrowserAndOut()
        {
            var port = ServiceHandler.FreePort();
            using (var authenticator = Authenticator().WithFixedPort(port))
            {
                // Its fixed port busy at first: once it is free, a sign-in listens on it.
                using (var busy = new LocalhostListener())
                {
                    Assert.True(busy.Start(port));
                    await Assert.ThrowsAnyAsync<Exception>(() => authenticator.Login(timeoutInMs: 30000));
                }
                // A sign-in that the user leaves unfinished times out; the next one still signs in.
                Environment.SetEnvironmentVariable("BROWSER", "true");
                await Assert.ThrowsAsync<TimeoutException>(() => authenticator.Login(timeoutInMs: 500));
                Environment.SetEnvironmentVariable("BROWSER", _browser);

                Assert.Null(await authenticator.GetUserInfo());
                Assert.True(await authenticator.Login(timeoutInMs: 30000));
                Assert.True(authenticator.IsLoggedIn);

                var user = await authenticator.GetUserInfo();
                Assert.Equal("ada@example.com", user.Id);
                Assert.Equal("ada@example.com", user.Email);
                Assert.True(user.EmailVerified);
                Assert.Equal("Ada", user.GivenName);
                Assert.Equal("Lovelace", user.FamilyName);
                Assert.Equal("http://pictures.test/ada.png", user.Picture.AbsoluteUri);
                var token = await authenticator.TokenProvider.RetrieveToken();
                Assert.Equal("ada@example.com", new System.IdentityModel.Tokens.Jwt.JwtSecurityToken(token).Subject);

                Assert.True(await authenticator.Logout(singleSignOut: true));
                Assert.False(authenticator.IsLoggedIn);
                Assert.Null(await authenticator.GetUserInfo());
                Assert.Null(await authenticator.TokenProvider.RetrieveToken());
            }
        }

        [Fact]
        public async Task LocalhostAuthenticator_StartsSignedInFromItsStorage()
        {
            var storage = new EncryptedStorage(new DictionaryStorage(), new byte[] { 1 });
            // Tokens that expire at once: reading the cache refreshes them over HTTP.
            _handler.Service.AccessTokenLifetime = 0;
            using (var first = Authenticator().WithPersistentStorage(storage))
            {
                Assert.False(first.IsLoggedIn);
                Assert.True(await first.Login(timeoutInMs: 30000));
            }

            // No browser is needed for a cached sign-in, and the app may read it on its UI thread.
            Environment.SetEnvironmentVariable("BROWSER", "false");
            var onUiThread = BlockedUiContext.Run(() => Authenticator().WithPersistentStorage(storage));
            Assert.Same(onUiThread, await Task.WhenAny(onUiThread, Task.Delay(10000)));
            using (var second = await onUiThread)
            {
                Assert.True(second.IsLoggedIn);
                Assert.True(await second.Login(timeoutInMs: 1000));
                Assert.Equal("Ada", (await second.GetUserInfo()).GivenName);
                Assert.True(await second.Logout());
            }
            using (var third = Authenticator().WithPersistentStorage(storage))
            {
                Assert.False(third.IsLoggedIn);
            }
        }

        [Fact]
        public async Task LocalhostAuthenticator_RefusesARedirectWithAnotherStateOrARefusedCode()
        {
            using (var authenticator = Authenticator())
            {
                foreach (var rewrite in new[] { "s/state=[^&]*/state=forged/", "s/code=[^&]*/code=refused/" })
                {
                    Environment.SetEnvironmentVariable("BROWSER", Script(
                        "curl -s \"$(curl -s -o /dev/null -w '%{redirect_url}' \"$1\" | sed '" + rewrite + "')\" >/dev/null"));
                    // False as soon as the redirect is refused, not a TimeoutException.
                    Assert.False(await authenticator.Login(timeoutInMs: 30000));
                    Assert.False(authenticator.IsLoggedIn);
                }
            }
        }

        [Fact]
        public async Task CustomUrlAuthenticator_LogsInAndOutThroughTheAppsSecondInstance()
        {
            const string redirect = "brimeto-example://callback";
            // The desktop starts the app's second instance with the custom-scheme URL; here it
            // only writes the URL down, and the test plays that instance with it.
            var urls = Path.GetTempFileName();
            var provider = new AuthorizationCodeGrantTokenProvider(ServiceHandler.Endpoints(_server.BaseAddress), "desktop", redirect)
                .WithLogoutRedirect(redirect);
            var authenticator = new CustomUrlAuthenticator(provider);

            async Task<bool> SecondInstance(Task<bool> flow, int line)
            {
                var url = await WrittenLine(urls, line);
                var secondInstance = new CustomUrlAuthenticator(provider);
                Assert.False(await secondInstance.ApplicationShouldExit(new object[] { "--started-by-the-desktop" }));
                Assert.True(await secondInstance.ApplicationShouldExit(new object[] { url }));
                return await flow;
            }

            // The user refuses the sign-in, then the service refuses the code.
            Environment.SetEnvironmentVariable("URL_HANDLER", Script("echo \"$1\" | sed 's/code=[^&]*/error=access_denied/' >> " + urls));
            Assert.False(await SecondInstance(authenticator.Login(timeoutInMs: 30000), 1));
            Environment.SetEnvironmentVariable("URL_HANDLER", Script("echo \"$1\" | sed 's/code=[^&]*/code=refused/' >> " + urls));
            Assert.False(await SecondInstance(authenticator.Login(timeoutInMs: 30000), 2));
            Assert.Null(await provider.RetrieveToken());

            // A redirect over 256 bytes, its code after 300 bytes of another parameter.
            Environment.SetEnvironmentVariable("URL_HANDLER", Script("echo \"$1\" | sed 's/?/?padding=" + new string('0', 300) + "\\&/' >> " + urls));
            Assert.True(await SecondInstance(authenticator.Login(timeoutInMs: 30000), 3));
            Assert.Equal("ada@example.com", new System.IdentityModel.Tokens.Jwt.JwtSecurityToken(await provider.RetrieveToken()).Subject);
            Assert.NotNull(await provider.RetrieveIdToken());

            Assert.True(await SecondInstance(authenticator.Logout(), 4));
        }

        [Fact]
        public async Task Browser_HandsTheUrlToTheUsersBrowser()
        {
            var opened = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("BROWSER", Script("echo \"$1\" > " + opened));
            Browser.Launch(new Uri("http://127.0.0.1:1/path?a=1&b=two%20words"));
            Assert.Equal("http://127.0.0.1:1/path?a=1&b=two%20words", await WrittenLine(opened, 1));
        }

        [Fact]
        public async Task LocalhostListener_HandsTheRedirectsQueryToItsCallback()
        {
            using (var listener = new LocalhostListener())
            {
                Assert.True(listener.Start());
                var replaced = new TaskCompletionSource<bool>();
                await listener.SetCallbackFunction((success, query) => Task.FromResult(replaced.TrySetResult(success)));
                var received = new TaskCompletionSource<string>();
                await listener.SetCallbackFunction((success, query) => Task.FromResult(received.TrySetResult(success + " " + query["code"])));
                // The callback it replaced is told that no answer came.
                Assert.False(await replaced.Task);

                var page = await new HttpClient().GetStringAsync($"http://{listener.Address}:{listener.Port}/?code=abc&state=s");
                Assert.Contains("You may now close this window", page);
                Assert.Equal("True abc", await received.Task);
                // A fixed port is tried alone.
                Assert.False(new LocalhostListener().Start(listener.Port));
            }
        }
    }
}
