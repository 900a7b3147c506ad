/*
 * Tests the Brimeto.ID token providers against an in-process identity service that ServiceHandler
 * serves as an HTTP message handler. The tests change that service's settings, such as client
 * secrets, lifetimes and refresh-token rotation, through _handler.Service. Most tests build an
 * authorization-code provider with CodeProvider and sign in with SignIn, which follows the sign-in
 * link through _handler.Browse and passes the returned query to ValidateQuery. They then check
 * tokens, storage or logout links. xUnit makes a new instance of the class for each test, so each
 * test gets its own _handler, and settings changed in one test do not reach another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Brimeto.ID;
using BrimetoCloud.Common.Logging;
using IdentityServer;
using Microsoft.IdentityModel.Tokens;
using Xunit;

namespace Security.Tests
{
    public class BrimetoIDTests
    {
        /// <summary>
        /// Serves as both the sign-in redirect and the logout redirect, and assertions compare it
        /// verbatim, for example as RedirectUrl + "?state=bye".
        /// </summary>
        private const string RedirectUrl = "http://127.0.0.1:5000/";
        /// <summary>
        /// Carries the HTTP calls of the providers built here and holds the service whose settings
        /// the tests change.
        /// </summary>
        private readonly ServiceHandler _handler = new ServiceHandler();

        /// <summary>
        /// Keeps each logged message in order, so a test can compare the whole log with an exact
        /// list.
        /// </summary>
        private class ListLogger : List<string>, ILogger
        {
            public void Log(string message) => Add(message);
        }

        /// <summary>
        /// Builds the default provider for client desktop with scope profile. A null secret makes
        /// it a public client; with a secret, the service checks it when the code is redeemed, as
        /// ValidateCode_ThrowsOnTheServicesRefusal shows.
        /// </summary>
        private AuthorizationCodeGrantTokenProvider CodeProvider(string secret = null)
        {
            return new AuthorizationCodeGrantTokenProvider(ServiceHandler.Endpoints(), "desktop", secret, RedirectUrl, _handler)
                .WithScopes(new[] { "profile" })
                .WithLogoutRedirect(RedirectUrl);
        }

        /// <summary>
        /// Signs in as the program does: the sign-in link, the service's redirect, the code redeemed.
        /// </summary>
        private async Task<Uri> SignIn(AuthorizationCodeGrantTokenProvider provider, string state = "s1")
        {
            // Browse follows the sign-in link and returns the URI the service redirects back to,
            // whose query holds the code and the state.
            var redirect = _handler.Browse(await provider.GetOAuthRedirect(state));
            // Asserting true here means every later step of the calling test starts signed in.
            Assert.True(await provider.ValidateQuery(redirect.Query));
            return redirect;
        }

        /// <summary>
        /// Computes the PKCE S256 challenge: SHA-256 over the ASCII verifier, then base64url
        /// without padding, to compare with what the provider sends.
        /// </summary>
        private static string S256(string verifier)
        {
            using (var sha = SHA256.Create())
            {
                // A 32-byte hash gives 44 base64 characters, the last of them one '=', so the
                // challenge is 43 characters once the padding is trimmed.
                return Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(verifier))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }

        [Fact]
        public async Task GetOAuthRedirect_CarriesScopesStateIdentityProviderAndChallenge()
        {
            // PKCE requires the verifier to be 43 to 128 characters drawn from the unreserved set.
            var verifier = RefreshableTokenProvider<AuthorizationCodeGrantTokenProvider>.GenerateCodeVerifier();
            Assert.InRange(verifier.Length, 43, 128);
            Assert.Matches("^[A-Za-z0-9._~-]+$", verifier);
            var provider = new AuthorizationCodeGrantTokenProvider(ServiceHandler.Endpoints(), "desktop", new Uri(RedirectUrl))
                .WithScopes(new[] { "profile", "email" })
                .WithIdentityProvider("google")
                .WithProofKeyForCodeExchange(verifier);

            var url = new Uri(await provider.GetOAuthRedirect("my state"));

            Assert.Equal("http://id.test/authorize", url.GetLeftPart(UriPartial.Path));
            var query = HttpUtility.ParseQueryString(url.Query);
            Assert.Equal("code", query["response_type"]);
            // openid is put in front of the given scopes, so profile and email become "openid
            // profile email".
            Assert.Equal("openid profile email", query["scope"]);
            Assert.Equal("desktop", query["client_id"]);
            Assert.Equal(RedirectUrl, query["redirect_uri"]);
            Assert.Equal("my state", query["state"]);
            Assert.Equal("google", query["identity_provider"]);
            Assert.Equal("S256", query["code_challenge_method"]);
            Assert.Equal(S256(verifier), query["code_challenge"]);
            // Without a state argument the link has no state parameter at all; an empty one would
            // read as "" rather than null.
            Assert.Null(HttpUtility.ParseQueryString(new Uri(await CodeProvider().GetOAuthRedirect()).Query)["state"]);
        }

        [Fact]
        public async Task ValidateQuery_RedeemsTheCodeKeepsStateAndRenewsTheVerifier()
        {
            var provider = CodeProvider().WithProofKeyForCodeExchange(RefreshableTokenProvider<AuthorizationCodeGrantTokenProvider>.GenerateCodeVerifier());
            // Taken before sign-in so it can be compared with the challenge of the next link.
            var firstChallenge = HttpUtility.ParseQueryString(new Uri(await provider.GetOAuthRedirect()).Query)["code_challenge"];

            await SignIn(provider, "first");

            // The provider keeps the state that came back in the redirect.
            Assert.Equal("first", provider.State);
            var token = await provider.RetrieveToken();
            Assert.Equal("ada@example.com", new System.IdentityModel.Tokens.Jwt.JwtSecurityToken(token).Subject);
            Assert.NotNull(await provider.RetrieveIdToken());
            // The next sign-in goes with a new verifier, which the service checks against its challenge.
            Assert.NotEqual(firstChallenge, HttpUtility.ParseQueryString(new Uri(await provider.GetOAuthRedirect()).Query)["code_challenge"]);
            // This second sign-in succeeds only if the renewed verifier was sent with the code.
            await SignIn(provider, "second");
            Assert.Equal("second", provider.State);
        }

        [Fact]
        public async Task ValidateCode_ThrowsOnTheServicesRefusal()
        {
            var provider = CodeProvider().WithProofKeyForCodeExchange(RefreshableTokenProvider<AuthorizationCodeGrantTokenProvider>.GenerateCodeVerifier());
            // The link carries the first verifier's challenge, and the verifier is swapped before
            // the code is redeemed.
            var redirect = _handler.Browse(await provider.GetOAuthRedirect());
            // A verifier that does not match the challenge sent with the link.
            provider.WithProofKeyForCodeExchange(RefreshableTokenProvider<AuthorizationCodeGrantTokenProvider>.GenerateCodeVerifier());
            // The provider wraps the service's error in an Exception whose inner exception carries
            // the HTTP status and the error code.
            var error = await Assert.ThrowsAsync<Exception>(() => provider.ValidateQuery(redirect.Query));
            Assert.Contains("400", error.InnerException.Message);
            Assert.Contains("invalid_grant", error.InnerException.Message);

            // A confidential client with the wrong secret.
            _handler.Service.ClientSecrets["desktop"] = "right";
            // Once a secret is registered for desktop, a provider with the wrong secret is refused
            // with invalid_client, while one with the right secret signs in.
            var wrongSecret = CodeProvider("wrong");
            redirect = _handler.Browse(await wrongSecret.GetOAuthRedirect());
            error = await Assert.ThrowsAsync<Exception>(() => wrongSecret.ValidateQuery(redirect.Query));
            Assert.Contains("invalid_client", error.InnerException.Message);
            await SignIn(CodeProvider("right"));
        }

        [Fact]
        public async Task GetOAuthLogoutRedirect_CommonAuthAndIdTokenHintForms()
        {
            // This end-session endpoint leads to the commonAuthLogout form, which carries the
            // client id as relyingParty and the escaped redirect as commonAuthCallerPath; the
            // state argument does not appear in it.
            var commonAuth = new AuthorizationCodeGrantTokenProvider(ServiceHandler.Endpoints().WithEndSessionEndpoint(new Uri("http://id.test/commonauth")), "desktop", RedirectUrl)
                .WithLogoutRedirect(new Uri(RedirectUrl));
            Assert.Equal("http://id.test/commonauth?commonAuthLogout=true&type=samlsso&relyingParty=desktop&commonAuthCallerPath=" + Uri.EscapeDataString(RedirectUrl),
                await commonAuth.GetOAuthLogoutRedirect("ignored"));

            var provider = CodeProvider();
            // The id_token_hint form needs an id token, so the call throws before any sign-in.
            var error = await Assert.ThrowsAsync<Exception>(() => provider.GetOAuthLogoutRedirect());
            Assert.Equal("An id_token is required to log out of all applications", error.Message);

            await SignIn(provider);
            // After sign-in, the link carries the id token as id_token_hint, and following it
            // returns to the logout redirect with the given state.
            var logout = new Uri(await provider.GetOAuthLogoutRedirect("bye"));
            var query = HttpUtility.ParseQueryString(logout.Query);
            Assert.Equal(await provider.RetrieveIdToken(), query["id_token_hint"]);
            Assert.Equal(RedirectUrl + "?state=bye", _handler.Browse(logout.AbsoluteUri).AbsoluteUri);
        }

        [Fact]
        public async Task RefreshableTokenProvider_RefreshesRevokesAndPersists()
        {
            // DictionaryStorage can be enumerated, so the test can check that revocation left it
            // empty.
            var storage = new DictionaryStorage();
            var provider = CodeProvider().WithPersistentStorage(storage);
            await SignIn(provider);
            var token = await provider.RetrieveToken();

            // A new provider on the same storage starts signed in.
            var restored = CodeProvider().WithPersistentStorage(storage);
            Assert.Equal(token, await restored.RetrieveToken());

            // Once expired, the refresh token brings a new access token, kept in the storage too.
            restored.WithAccessToken(token, DateTime.UtcNow.AddSeconds(-1));
            var refreshed = await restored.RetrieveToken();
            Assert.NotEqual(token, refreshed);
            // A third provider reads the refreshed token from storage, which shows the refresh
            // wrote it back.
            Assert.Equal(refreshed, await CodeProvider().WithPersistentStorage(storage).RetrieveToken());

            // The first provider's refresh token was used up by that refresh.
            provider.WithAccessToken(token, DateTime.UtcNow.AddSeconds(-1));
            // The service rotates refresh tokens by default, so the old refresh token of the first
            // provider is refused with invalid_grant.
            var error = await Assert.ThrowsAsync<Exception>(() => provider.RetrieveToken());
            Assert.Contains("invalid_grant", error.InnerException.Message);

            // Revocation clears everything the provider stored, so afterwards neither this
            // provider nor a new one on the same storage has a token.
            await restored.RevokeRefreshToken();
            Assert.Empty(storage);
            Assert.Null(await restored.RetrieveToken());
            Assert.Null(await CodeProvider().WithPersistentStorage(storage).RetrieveToken());
        }

        [Fact]
        public async Task EncryptedStorage_KeepsValuesEncryptedInTheCallersStorage()
        {
            var plain = new DictionaryStorage();
            // The byte array is the secret; values reach the wrapped storage only in encrypted
            // form.
            var storage = new EncryptedStorage(plain, new byte[] { 1, 2, 3 });
            storage.SetItem("key", "secret value");
            Assert.DoesNotContain("secret", plain["key"]);
            Assert.Equal("secret value", storage.GetItem("key"));
            // Only the same secret reads it back.
            Assert.ThrowsAny<Exception>(() => new EncryptedStorage(plain, new byte[] { 1, 2, 4 }).GetItem("key"));
            // Removing an entry through the wrapper also removes it from the wrapped storage.
            storage.RemoveItem("key");
            Assert.Empty(plain);

            // A first sign-in on an empty encrypted storage goes through, and is read back.
            var provider = CodeProvider().WithPersistentStorage(storage);
            // An empty storage gives null rather than throwing, so a fresh provider simply starts
            // signed out.
            Assert.Null(await provider.RetrieveToken());
            await SignIn(provider);
            Assert.Equal(await provider.RetrieveToken(), await CodeProvider().WithPersistentStorage(storage).RetrieveToken());
        }

        [Fact]
        public async Task ClientCredentialTokenProvider_CachesTheTokenUntilItExpires()
        {
            _handler.Service.ClientSecrets["service"] = "secret";
            var now = DateTime.UtcNow;
            // The clock delegate lets the test move time forward without waiting.
            var provider = new ClientCredentialTokenProvider(ServiceHandler.Endpoints(), "service", "secret", _handler, () => now);

            var token = await provider.RetrieveToken();
            Assert.Equal("service", new System.IdentityModel.Tokens.Jwt.JwtSecurityToken(token).Subject);
            // At 3599 seconds after issue the cached token is still returned; at 3601 seconds a
            // new one is fetched. The cache therefore lasts between those two marks.
            now = now.AddSeconds(3599);
            Assert.Equal(token, await provider.RetrieveToken());
            now = now.AddSeconds(2);
            Assert.NotEqual(token, await provider.RetrieveToken());

            // The wrong secret makes the service answer 401, which is the inner exception's
            // message.
            var wrong = new ClientCredentialTokenProvider(ServiceHandler.Endpoints(), "service", "wrong", _handler);
            var error = await Assert.ThrowsAsync<Exception>(() => wrong.RetrieveToken());
            Assert.Equal("Returned: 401 Unauthorized", error.InnerException.Message);
        }

        /// <summary>
        /// Polls with no wait between requests and a timeout of 10, collecting each status the
        /// callback reports. The returned task completes with the list at the first status other
        /// than AUTHORIZATION_PENDING.
        /// </summary>
        private static Task<List<DeviceAuthorizationStatus>> Poll(DeviceAuthorizationTokenProvider provider, string deviceCode)
        {
            var statuses = new List<DeviceAuthorizationStatus>();
            var done = new TaskCompletionSource<List<DeviceAuthorizationStatus>>();
            // With the in-process service no await yields, so the polling gets a thread of its own.
            Task.Run(() => provider.PerformTokenRequest(deviceCode, pollInterval: 0, timeout: 10, onCallback: status =>
            {
                statuses.Add(status);
                if (status != DeviceAuthorizationStatus.AUTHORIZATION_PENDING)
                {
                    // TrySetResult ignores any later call, so a further status after the first
                    // final one cannot throw.
                    done.TrySetResult(statuses);
                }
            }));
            return done.Task;
        }

        [Fact]
        public async Task DeviceAuthorization_PollsUntilGrantedThenRefreshes()
        {
            var now = DateTime.UtcNow;
            var provider = new DeviceAuthorizationTokenProvider(ServiceHandler.Endpoints(), "tv", _handler, () => now)
                .WithScopes(new[] { "openid", "offline_access" });
            // The service answers with its verification URI, a 5-second poll interval and a
            // 300-second lifetime.
            var authorization = await provider.CreateAuthorization();
            Assert.Equal("http://id.test/device", authorization.VerificationUri);
            Assert.Equal(5, authorization.Interval);
            Assert.Equal(300, authorization.ExpiresIn);

            var polling = Poll(provider, authorization.DeviceCode);
            // Gives the poller time to send requests before the device is approved.
            await Task.Delay(200);
            // The user approves the device on the verification page.
            _handler.Browse(authorization.VerificationUriComplete);
            var statuses = await polling;

            Assert.Equal(DeviceAuthorizationStatus.ACCESS_GRANTED, statuses.Last());
            // Every status before the last is AUTHORIZATION_PENDING, and there may be any number
            // of them.
            Assert.All(statuses.Take(statuses.Count - 1), status => Assert.Equal(DeviceAuthorizationStatus.AUTHORIZATION_PENDING, status));
            var token = await provider.RetrieveToken();
            var refreshToken = provider.RetrieveRefreshToken();
            Assert.Equal("ada@example.com", new System.IdentityModel.Tokens.Jwt.JwtSecurityToken(provider.RetrieveIdToken()).Subject);

            // Two hours later the access token has expired, so RetrieveToken refreshes and, with
            // rotation on, also receives a new refresh token.
            now = now.AddHours(2);
            Assert.NotEqual(token, await provider.RetrieveToken());
            Assert.NotEqual(refreshToken, provider.RetrieveRefreshToken());

            // A service that keeps its refresh tokens sends none with a refresh; the one held serves again.
            _handler.Service.RotateRefreshTokens = false;
            refreshToken = provider.RetrieveRefreshToken();
            now = now.AddHours(2);
            token = await provider.RetrieveToken();
            Assert.Equal(refreshToken, provider.RetrieveRefreshToken());
            now = now.AddHours(2);
            // Two more hours later, the refresh token that was kept still brings another access
            // token.
            Assert.NotEqual(token, await provider.RetrieveToken());
        }

        [Fact]
        public async Task DeviceAuthorization_StopsWhenDeniedOrExpired()
        {
            var provider = new DeviceAuthorizationTokenProvider(ServiceHandler.Endpoints(), "tv", _handler);
            var denied = await provider.CreateAuthorization();
            // The deny flag makes the verification page refuse the device, so the very first poll
            // ends with ACCESS_DENIED, the only status reported.
            _handler.Browse(denied.VerificationUriComplete + "&deny=1");
            Assert.Equal(DeviceAuthorizationStatus.ACCESS_DENIED, Assert.Single(await Poll(provider, denied.DeviceCode)));

            // A lifetime of 0 plus a short delay means the device code has expired by the first
            // poll.
            _handler.Service.DeviceCodeLifetime = 0;
            var expired = await provider.CreateAuthorization();
            await Task.Delay(10);
            Assert.Equal(DeviceAuthorizationStatus.CODE_EXPIRED, Assert.Single(await Poll(provider, expired.DeviceCode)));
            // Neither ending gives the provider a refresh token.
            Assert.Null(provider.RetrieveRefreshToken());

            // An error that has no status ends the polling with an exception that the caller gets.
            var unknown = await Assert.ThrowsAsync<Exception>(() => provider.PerformTokenRequest("unknown", pollInterval: 0));
            Assert.Equal("Returned: 400 BadRequest", unknown.InnerException.Message);
        }

        [Fact]
        public async Task BearerTokenHttpClientProvider_SendsTheTokenAndSdkHeadersAndLogs()
        {
            var tokens = new ClientCredentialTokenProvider(ServiceHandler.Endpoints(), "service", "secret", _handler);
            var provider = new BearerTokenHttpClientProvider(tokens, new Uri(ServiceHandler.Issuer));
            var logger = new ListLogger();
            provider.Logger = logger;
            // Set after construction, so the bearer client's requests go to the in-process
            // service.
            provider.SetHttpMessageHandler(_handler);

            Assert.Equal("service", provider.ClientId);
            var client = await provider.RetrieveClient();
            // Each call returns the same HttpClient instance.
            Assert.Same(client, await provider.RetrieveClient());
            var answer = await client.GetStringAsync("userinfo");

            Assert.Equal("service", (string)Newtonsoft.Json.Linq.JObject.Parse(answer)["sub"]);
            Assert.Equal("http://id.test/userinfo", _handler.LastRequest.RequestUri.AbsoluteUri);
            Assert.Equal("C#", _handler.LastRequest.Headers.GetValues("x-brimetocloud-sdk-variant").Single());
            Assert.StartsWith("Brimeto.ID v", _handler.LastRequest.Headers.GetValues("x-brimetocloud-sdk-version").Single());
            // The logger gets one line for the request and one for the response, in that order.
            Assert.Equal(new[] { "Request: GET http://id.test/userinfo", "Response: 200 OK for GET http://id.test/userinfo" }, logger);

            // Built on a UI thread, whose context runs nothing while the thread waits for the token.
            using (var server = new SignInServer(_handler.Service, ServiceHandler.FreePort()))
            {
                // Built without a handler, so it talks over real HTTP to the server on a free
                // port.
                var overHttp = new ClientCredentialTokenProvider(ServiceHandler.Endpoints(server.BaseAddress), "service", "secret");
                // ClientId is read inside a context that runs none of its posted work. If getting
                // it waited on such work it would hang, and the 10-second WhenAny turns that into
                // a failure instead of a stuck test.
                var clientId = BlockedUiContext.Run(() => new BearerTokenHttpClientProvider(overHttp, new Uri(server.BaseAddress)).ClientId);
                Assert.Same(clientId, await Task.WhenAny(clientId, Task.Delay(10000)));
                Assert.Equal("service", await clientId);
            }
        }

        [Fact]
        public async Task FixedProviders_GiveWhatTheyWereGiven()
        {
            // WithTokenRevocationEndpoint with no argument places revoke at the token endpoint's
            // scheme, host and port, as the asserted URI shows.
            var fluent = new FixedEndpointProvider(productName: null).WithTokenEndpoint(new Uri("https://id.test:8443/oauth2/token")).WithTokenRevocationEndpoint();
            Assert.Equal("https://id.test:8443/revoke", (await fluent.RetrieveTokenRevocationEndpoint()).AbsoluteUri);
            Assert.Equal("https://id.test:8443/oauth2/token", (await fluent.RetrieveTokenEndpoint()).AbsoluteUri);
#pragma warning disable 618
            // The obsolete constructor, with its warning silenced, derives the same revoke address
            // and leaves the authorization endpoint null when none is given.
            var obsolete = new FixedEndpointProvider(tokenEndpoint: new Uri("https://id.test/oauth2/token"), jwksEndpoint: new Uri("https://id.test/jwks"));
#pragma warning restore 618
            Assert.Equal("https://id.test/revoke", (await obsolete.RetrieveTokenRevocationEndpoint()).AbsoluteUri);
            Assert.Equal("https://id.test/jwks", (await obsolete.RetrieveJSONWebKeySetEndpoint()).AbsoluteUri);
            Assert.Null(await obsolete.RetrieveAuthorizationEndpoint());

            // The fixed providers return exactly what they were given; the key set comes back as
            // the same instance.
            Assert.Equal("abc", await new FixedTokenProvider("abc").RetrieveToken());
            var keys = new Dictionary<string, RSACryptoServiceProvider>();
            Assert.Same(keys, await new FixedKeySetProvider(keys).RetrieveKeySet());
        }

        [Fact]
        public async Task ValidatedClaimsetProvider_ChecksSignatureAndLifetimeAgainstTheServicesKeySet()
        {
            // The key set is fetched over real HTTP from a server sharing the same service, so it
            // holds the key that signs the id tokens.
            using (var server = new SignInServer(_handler.Service, ServiceHandler.FreePort()))
            {
                var keySet = new OpenIdKeySetProvider(ServiceHandler.Endpoints(server.BaseAddress));
                Assert.Single(await keySet.RetrieveKeySet());
                var claims = new ValidatedClaimsetProvider(keySet);
                var provider = CodeProvider();
                await SignIn(provider);
                var idToken = await provider.RetrieveIdToken();

                var claimset = await claims.RetrieveClaimset(idToken);
                Assert.Equal("ada@example.com", claimset["sub"]);
                Assert.Equal("Lovelace", claimset["family_name"]);
                // Claims keep their JSON types, so email_verified comes back as a bool, not a
                // string.
                Assert.Equal(true, claimset["email_verified"]);
                Assert.Equal("desktop", claimset["aud"]);

                // The same signature over another payload.
                var parts = idToken.Split('.');
                // The payload is decoded, its subject changed and re-encoded, while the header and
                // signature are kept. Only the signature check can reject the result.
                var forged = parts[0] + "." + Base64UrlEncoder.Encode(Base64UrlEncoder.Decode(parts[1]).Replace("ada@", "eve@")) + "." + parts[2];
                await Assert.ThrowsAsync<SecurityTokenInvalidSignatureException>(() => claims.RetrieveClaimset(forged));

                // A negative lifetime issues tokens already ten minutes expired. Sign-in still
                // succeeds, but validation throws SecurityTokenExpiredException.
                _handler.Service.AccessTokenLifetime = -600;
                await SignIn(provider);
                await Assert.ThrowsAsync<SecurityTokenExpiredException>(async () => await claims.RetrieveClaimset(await provider.RetrieveIdToken()));
            }
        }
    }
}
