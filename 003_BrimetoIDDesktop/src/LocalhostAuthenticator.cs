/*
 * Runs a desktop OAuth authorization-code login through the system browser and a loopback HTTP
 * listener, and reports the result in IsLoggedIn. The private _tokenProvider property starts the
 * listener on first access, then builds the token provider with the listener's URL as both
 * redirect and logout redirect, along with the claimset provider; every token operation goes
 * through that property. Login first tries a stored or refreshed token, then falls back to a
 * browser round trip that a listener callback completes. IsLoggedIn is set by LoadCachedLogin,
 * Login, Logout and the wrapper's RetrieveToken, and GetUserInfo returns null unless it is true.
 * WithLoopbackAddress and WithFixedPort must come before WithPersistentStorage or any token call,
 * because the address and port are read only once, when the listener is first created.
 */
using System;
using System.Threading;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using TCPAnalyticsSDK;
using TCPAnalyticsSDK.src.model;

namespace Brimeto.ID.Desktop
{
	public class LocalhostAuthenticator : IAuthenticator, IDisposable
	{
		private bool _disposed;
		private IEndpointProvider _endpointProvider;
		private string _consumerKey;
		/// <summary>
		/// Read only when the listener is created, so later changes have no effect.
		/// </summary>
		private string _address = LocalhostListener.LOOPBACK_ADDRESS;
		private string[] _scopes;
		/// <summary>
		/// Zero, the default, lets the listener scan for a free port instead of binding a fixed
		/// one.
		/// </summary>
		private int _port;

		/// <summary>
		/// Backing field for the _tokenProvider property: null until first access, and reset by
		/// Logout so the next access builds a fresh provider.
		/// </summary>
		private AuthorizationCodeGrantTokenProvider __tokenProvider;
		private LocalhostListener _listener;
		private ValidatedClaimsetProvider _claimsetProvider;
		private BrowserPreferences _browserPreferences;
		private IPersistantStorage _persistentStorage;
		/// <summary>
		/// Filled once in the constructor and attached to every analytics event sent by this
		/// instance.
		/// </summary>
		GAParameters _gaParameters = new GAParameters();

		/// <summary>
		/// Only records settings and sends an init event; no listener or provider exists until
		/// _tokenProvider is first read.
		/// </summary>
		public LocalhostAuthenticator(IEndpointProvider endpointProvider, string consumerKey, string[] scopes, string productName = null)
		{
			_endpointProvider = endpointProvider;
			_consumerKey = consumerKey;
			_scopes = scopes;
			_gaParameters.ProductName = productName;
			_gaParameters.ClientName = GetType().Assembly.GetName().Name;
			_gaParameters.ClientVersion = GetType().Assembly.GetName().Version.ToString();
			_gaParameters.ApplicationId = _consumerKey;
			TCPAnalytics.SendInitEvent(this.GetType().Name, _gaParameters);
		}

		public LocalhostAuthenticator WithLoopbackAddress(string address)
		{
			_address = address;
			return this;
		}

		public LocalhostAuthenticator WithFixedPort(int port)
		{
			_port = port;
			return this;
		}

		public LocalhostAuthenticator WithBrowserPreferences(BrowserPreferences preferences)
		{
			_browserPreferences = preferences;
			return this;
		}

		/// <summary>
		/// Non-null storage forces the listener and provider to be built at once, and the call
		/// blocks on LoadCachedLogin; any failure is swallowed and leaves IsLoggedIn as it was.
		/// </summary>
		public LocalhostAuthenticator WithPersistentStorage(IPersistantStorage persistentStorage)
		{
			_persistentStorage = persistentStorage;
			if (persistentStorage != null)
			{
				try
				{
					IsLoggedIn = LoadCachedLogin().Result; // initialize the value of the IsLoggedIn based on cached tokens
				}
				catch { }
			}

			return this;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public bool IsLoggedIn { get; internal set; }

		/// <summary>
		/// Returns true without a call if already logged in; otherwise IsLoggedIn becomes whether
		/// the provider returned a non-empty token.
		/// </summary>
		public async Task<bool> LoadCachedLogin()
		{
			TCPAnalytics.SendMethodEvent("LoadCachedLogin",this._gaParameters);
			if (IsLoggedIn)
				return true;

			var token = await _tokenProvider.RetrieveToken().ConfigureAwait(false);
			IsLoggedIn = !string.IsNullOrEmpty(token);
			return IsLoggedIn;
		}

		public async Task<bool> Login(bool silent = false, int timeoutInMs = 180000, CancellationToken cancellationToken=default(CancellationToken))
		{
			TCPAnalytics.SendMethodEvent("Login", this._gaParameters);
			if (IsLoggedIn)
				return true;

			// A failed retrieval is only reported as an analytics exception event, and the
			// interactive flow still runs.
			try
			{
				if (!string.IsNullOrEmpty(await _tokenProvider.RetrieveToken()))
				{
					IsLoggedIn = true;
					return true;
				}
			}
			catch (Exception ex)
			{
				ExceptionParameters parameters = new ExceptionParameters(this._gaParameters);
				parameters.ExceptionMessage = ex.Message;
				TCPAnalytics.SendExceptionEvent("Login", parameters);
			}

			// The fresh verifier is set on the provider before GetOAuthRedirect, so it is in place
			// both when the authorize URL is built and when ValidateCode runs.
			var codeVerifier = RefreshableTokenProvider<AuthorizationCodeGrantTokenProvider>.GenerateCodeVerifier();
			_tokenProvider.WithProofKeyForCodeExchange(codeVerifier);

			// Echoed back in the callback query; a reply carrying any other state completes false.
			var state = Guid.NewGuid().ToString();

			var completionSource = new TaskCompletionSource<bool>();

			// Cancellation cancels the completion task, so awaiting it below throws out of Login
			// instead of returning.
			cancellationToken.Register(()=>
			{
				completionSource.TrySetCanceled();
			}, true);
			var authorizeUri = await _tokenProvider.GetOAuthRedirect(state);
			var authorizeUrl = new Uri(authorizeUri, UriKind.Absolute);

			// Setting the callback first completes any previously pending callback with success
			// false.
			await _listener.SetCallbackFunction(async (success, queryString) =>
			{
				if (!cancellationToken.IsCancellationRequested)
				{
					// True only if the listener reports success, the returned state equals the
					// GUID made for this attempt, and a code is present and passes ValidateCode. A
					// callback replaced before any reply gets success false and completes false,
					// and so does a code that the service refuses, for which ValidateCode throws.
					try
					{
						completionSource.SetResult(
						   success &&
						   queryString.AllKeys.Contains("state") &&
						   queryString["state"].Equals(state) &&
						   queryString.AllKeys.Contains("code") &&
						   await _tokenProvider.ValidateCode(queryString["code"])
						);
					}
					catch (Exception)
					{
						completionSource.TrySetResult(false);
					}
				}
			});

			Browser.Launch(authorizeUrl, _browserPreferences);

			// With the default 180000 ms, the wait lasts three minutes. If the delay wins, a
			// TimeoutException is thrown, IsLoggedIn is unchanged, and the callback stays
			// registered on the listener.
			if (completionSource.Task == await Task.WhenAny(completionSource.Task, Task.Delay(timeoutInMs)))
				IsLoggedIn = await completionSource.Task;
			else
				throw new TimeoutException("The operation has timed out.");

			return IsLoggedIn;
		}

		/// <summary>
		/// Returns true at once when not logged in. Otherwise it revokes the refresh token and
		/// builds the logout URL, then clears IsLoggedIn and drops the provider; without
		/// singleSignOut it returns true with no browser step.
		/// </summary>
		public async Task<bool> Logout(bool singleSignOut = false, CancellationToken cancellationToken=default(CancellationToken))
		{
			TCPAnalytics.SendMethodEvent("Logout", this._gaParameters);
			if (!IsLoggedIn)
				return true;

			await _tokenProvider.RevokeRefreshToken();

			var state = Guid.NewGuid().ToString();

			var logoutUri = await _tokenProvider.GetOAuthLogoutRedirect(state);
			var logoutUrl = new Uri(logoutUri, UriKind.Absolute);

			IsLoggedIn = false;
			__tokenProvider = null;

			var result = true;
			// This path has no timeout, only cancellation. It is true only on a successful
			// callback with the matching state and no code key.
			if (singleSignOut)
			{
				var logoutCompletionSource = new TaskCompletionSource<bool>();

				cancellationToken.Register(() =>
				{
					logoutCompletionSource.TrySetCanceled();
				}, true);

				await _listener.SetCallbackFunction((success, queryString) =>
				{
					if (!cancellationToken.IsCancellationRequested)
					{
						logoutCompletionSource.SetResult(
						   success &&
						   queryString.AllKeys.Contains("state") &&
						   queryString["state"].Equals(state) &&
						   !queryString.AllKeys.Contains("code")
						);
					}

					return Task.CompletedTask;
				});

				Browser.Launch(logoutUrl, _browserPreferences);
				result = await logoutCompletionSource.Task;
			}

			return result;
		}

		/// <summary>
		/// Each claim is read with the dictionary indexer and a cast, so a missing or differently
		/// typed claim throws; picture must also be an absolute URI.
		/// </summary>
		public async Task<UserInfo> GetUserInfo()
		{
			TCPAnalytics.SendMethodEvent("GetUserInfo", this._gaParameters);
			if (!IsLoggedIn)
				return null;

			var idToken = await _tokenProvider.RetrieveIdToken();
			Dictionary<string, object> claimset = await _claimsetProvider.RetrieveClaimset(idToken);

			return new UserInfo
			{
				Id = (string)claimset["sub"],
				Email = (string)claimset["email"],
				EmailVerified = (bool)claimset["email_verified"],
				GivenName = (string)claimset["given_name"],
				FamilyName = (string)claimset["family_name"],
				Picture = new Uri((string)claimset["picture"], UriKind.Absolute),
			};
		}

		/// <summary>
		/// Each access wraps the provider instance that exists at that moment, and that wrapper
		/// keeps the instance even after Logout replaces it.
		/// </summary>
		public ITokenProvider TokenProvider => new TokenProviderWrapper(this, _tokenProvider);

		[Obsolete("Provided for backward compatibility")]
		public AuthorizationCodeGrantTokenProvider LegacyTokenProvider => _tokenProvider;

		private AuthorizationCodeGrantTokenProvider _tokenProvider
		{
			get
			{
				if (_listener == null)
				{
					_listener = new LocalhostListener(_address);
					// With _port zero, Start scans a range of ports; with a fixed port, only that
					// one is tried.
					if (!_listener.Start(_port))
					{
						// Dropped, so that the next access tries the port again.
						_listener = null;
						return null;
					}
				}

				// The claimset provider is rebuilt together with each new token provider.
				if (__tokenProvider == null)
				{
					__tokenProvider = new AuthorizationCodeGrantTokenProvider(_endpointProvider, _consumerKey, $"http://{ _listener.Address}:{_listener.Port}/", null)
						.WithScopes(_scopes)
						.WithLogoutRedirect($"http://{_listener.Address}:{_listener.Port}/");

					if (_persistentStorage != null)
						__tokenProvider = __tokenProvider.WithPersistentStorage(_persistentStorage);

					var oidcKeySetProvider = new OpenIdKeySetProvider(_endpointProvider);
					_claimsetProvider = new ValidatedClaimsetProvider(oidcKeySetProvider);
				}

				return __tokenProvider;
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (_disposed) return;
			if (disposing)
				_listener?.Dispose();

			_disposed = true;
		}

		/// <summary>
		/// Static, so one gate is shared by every wrapper of every authenticator in the process,
		/// and at most one wrapped RetrieveToken runs at a time.
		/// </summary>
		private static SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(initialCount: 1);
		private class TokenProviderWrapper : ITokenProvider
		{
			private LocalhostAuthenticator _authenticator;
			private AuthorizationCodeGrantTokenProvider _tokenProvider;

			public TokenProviderWrapper(LocalhostAuthenticator authenticator, AuthorizationCodeGrantTokenProvider tokenProvider)
			{
				_authenticator = authenticator;
				_tokenProvider = tokenProvider;
			}

			/// <summary>
			/// The finally block releases the gate even when retrieval throws.
			/// </summary>
			public async Task<string> RetrieveToken()
			{
				await _semaphoreSlim.WaitAsync();
				try
				{
					var token = await _tokenProvider.RetrieveToken();
					_authenticator.IsLoggedIn = !string.IsNullOrEmpty(token); // synchronize IsLoggedIn property
					return token;
				}
				finally
				{
					_semaphoreSlim.Release();
				}
			}
		}
	}
}
