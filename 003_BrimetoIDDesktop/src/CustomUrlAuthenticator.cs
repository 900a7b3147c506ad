using System.Threading;
using System.Threading.Tasks;
using Brimeto.ID;
using System;
using System.Linq;
using System.IO;
using System.IO.Pipes;
using System.Text;
using TCPAnalyticsSDK;
using TCPAnalyticsSDK.src.model;

namespace Brimeto.ID.Desktop
{
    /// <summary>
    /// An authenticator that supports WinForms, WinUI and WPF applications.
    /// </summary>
    /// <exclude/>
    public class CustomUrlAuthenticator : IAuthenticator
    {

        private AuthorizationCodeGrantTokenProvider _tokenProvider;
        /// <summary>
        /// The login and logout flows share this source, so starting a new flow replaces the one an
        /// earlier call may still be awaiting.
        /// </summary>
        private TaskCompletionSource<bool> _taskCompletionSource;
        private BrowserPreferences _browserPreferences;
        private GAParameters _gaParameters = new GAParameters();

        
        /// <summary>
        /// Desktop authenticator.
        /// </summary>
        /// <param name="tokenProvider">The token provider.</param>
        /// <param name="productName">The product name.</param>
        public CustomUrlAuthenticator(AuthorizationCodeGrantTokenProvider tokenProvider, string productName = null)
        {
            _tokenProvider = tokenProvider;
            _gaParameters.ProductName = productName;
            _gaParameters.ClientName = GetType().Assembly.GetName().Name;
            _gaParameters.ClientVersion = GetType().Assembly.GetName().Version.ToString();
            // The init event is sent once per instance, with the assembly name and version
            // gathered above.
            TCPAnalytics.SendInitEvent(GetType().Name, _gaParameters);
        }

        /// <summary>
        /// Sets the browser preferences.
        /// </summary>
        /// <param name="preferences"></param>
        /// <returns></returns>
        public CustomUrlAuthenticator WithBrowserPreferences(BrowserPreferences preferences)
        {
            // Returns this instance so the call can be chained after the constructor; null falls
            // back to the default launch arguments.
            _browserPreferences = preferences;
            return this;
        }

        /// <summary>
        /// Called by the authenticator when the embedded application exits.
        /// </summary>
        /// <param name="args"></param>
        /// <returns>False if your process should continue. True if your process should exit.</returns>
        public async Task<bool> ApplicationShouldExit(object[] args)
        {
            // This instance was started with the redirect URL; its state names the pipe of the
            // instance that waits for it.
            foreach (var url in args.OfType<string>())
            {
                var state = url.Split('?').Skip(1).SelectMany(query => query.Split('&')).FirstOrDefault(pair => pair.StartsWith("state="));
                if (state == null)
                {
                    continue;
                }
                using (var client = new NamedPipeClientStream(Uri.UnescapeDataString(state.Substring("state=".Length))))
                {
                    await client.ConnectAsync();
                    var buffer = Encoding.UTF8.GetBytes(url);
                    await client.WriteAsync(buffer, 0, buffer.Length);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Launches the login flow.
        /// </summary>
        /// <param name="silent">True to indicate that the login flow should be silent (only possible when the user is already authenticated).</param>
        /// <param name="timeoutInMs">The number of milliseconds to wait before cancelling the operation (in milliseconds).</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>True if the login succeeded.</returns>
        public async Task<bool> Login(bool silent = false, int timeoutInMs = 180000, CancellationToken cancellationToken = default(CancellationToken))
        {
            var taskCompletionSource = _taskCompletionSource = new TaskCompletionSource<bool>();


            // Cancelling ends this flow as cancelled. The registration is never disposed, so it
            // stays attached to the token after Login returns.
            cancellationToken.Register(() =>
            {
                taskCompletionSource.TrySetCanceled();
            });

            TCPAnalytics.SendMethodEvent(nameof(Login), _gaParameters);

            var pipeName = Guid.NewGuid().ToString("D");
            using (var pipe = new NamedPipeServerStream(pipeName))
            {
                // The connection is taken in OnConnection, so the browser launch below is not
                // delayed by it.
                pipe.BeginWaitForConnection(OnConnection, pipe);

                // The pipe name is passed to the token provider so that the redirect can write the
                // returned code back to this process.
                Browser.Launch(new Uri(await _tokenProvider.GetOAuthRedirect(pipeName), UriKind.Absolute), _browserPreferences);

                var oauthTask = _taskCompletionSource.Task;

                // Whichever finishes first decides the outcome. The delay is not cancelled when
                // the flow completes first. The default of 180000 ms is three minutes.
                var finishedTask = await Task.WhenAny(_taskCompletionSource.Task, Task.Delay(timeoutInMs));

                if (oauthTask == finishedTask)
                {
                    // Awaiting a cancelled source throws TaskCanceledException, so cancellation
                    // surfaces as an exception and not as false.
                    return await _taskCompletionSource.Task;
                }
                else
                {
                    var message = "The operation has timed out.";

                    var exceptionParameters = new ExceptionParameters(_gaParameters);
                    exceptionParameters.ExceptionMessage = message;

                    // Only timeouts are reported to analytics here; cancellations and launch
                    // failures are not.
                    TCPAnalytics.SendExceptionEvent(nameof(Login), exceptionParameters);
                    throw new TimeoutException(message);
                }
            }
        }


        /// <summary>
        /// Launches the logout flow.
        /// </summary>
        /// <param name="singleSignOut">True to indicate that the SSO cookie should also logout the user from all other services (not only the current service).</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>True if the logout succeeded.</returns>
        public async Task<bool> Logout(bool singleSignOut = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            var taskCompletionSource = _taskCompletionSource = new TaskCompletionSource<bool>();

            cancellationToken.Register(() =>
            {
                taskCompletionSource.TrySetCanceled();
            });

            TCPAnalytics.SendMethodEvent(nameof(Logout), _gaParameters);

            var pipeName = Guid.NewGuid().ToString("D");
            using (var pipe = new NamedPipeServerStream(pipeName))
            {
                // The pipe is passed as state so the callback can read from the same stream; the
                // using block disposes it once the result is set.
                pipe.BeginWaitForConnection(OnConnection, pipe);

                Browser.Launch(new Uri(await _tokenProvider.GetOAuthLogoutRedirect(pipeName), UriKind.Absolute), _browserPreferences);

                // Logout has no timeout and waits until the callback or the cancellation token
                // completes the source.
                return await _taskCompletionSource.Task;
            }
        }


        private void OnConnection(IAsyncResult ar)
        {
            // The callback blocks its own thread until reading and validation finish.
            var connection = Task.Run(async () =>
            {
                var pipe = (ar.AsyncState as NamedPipeServerStream);
                pipe.EndWaitForConnection(ar);

                // The second instance closes its end after writing, so the whole redirect is read.
                var redirect = await new StreamReader(pipe, Encoding.UTF8).ReadToEndAsync();

                // A redirect with an error (the sign-in was refused) completes the flow with false.
                // A logout's redirect carries no code and completes the flow with true. A login's
                // code is redeemed: a valid code completes the flow with true, and one that is
                // invalid or that the service refuses with false; all use SetResult, which throws
                // if cancellation already completed the source.
                var query = new Uri(redirect).Query;
                var pairs = query.TrimStart('?').Split('&');
                if (pairs.Any(pair => pair.StartsWith("error="))) {
                    _taskCompletionSource.SetResult(false);
                } else if (!pairs.Any(pair => pair.StartsWith("code="))) {
                    _taskCompletionSource.SetResult(true);
                } else {
                    var valid = false;
                    try {
                        valid = await _tokenProvider.ValidateQuery(query);
                    } catch (Exception) {
                        // ValidateQuery throws when the service refuses the code.
                    }
                    _taskCompletionSource.SetResult(valid);
                }

            });
            try
            {
                connection.Wait();
            }
            catch (AggregateException)
            {
                // The flow already ended (cancelled or timed out): its pipe is disposed, or its
                // source is complete.
            }
        }
    }
}
