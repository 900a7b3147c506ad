/*
 * Receives the browser's redirect on a loopback HTTP port and passes its query string to the one
 * registered callback. Start opens a listener and begins accepting requests asynchronously. Each
 * request gets a small self-closing page, the next accept is queued, and the callback is taken out
 * and invoked. SetCallbackFunction replaces the callback, first invoking the old one with success
 * false and a null query, so each callback fires once at most.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace Brimeto.ID.Desktop
{
	public class LocalhostListener : IDisposable
	{
		public const string LOOPBACK_ADDRESS = "127.0.0.1";
		public const int ANY_PORT = 0;

		private HttpListener _listener;
		private bool _disposed;

		public delegate Task CallbackFunction(bool success, NameValueCollection queryString);
		private event CallbackFunction _callback;

		public LocalhostListener(string address = LOOPBACK_ADDRESS)
		{
			Address = address;
		}

		public string Address { get; set; }
		public int Port { get; internal set; }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public bool Start(int port = ANY_PORT)
		{
			// Port zero scans 49152 to 65535 upward; for example, if 49152 is taken, 49153 is
			// tried next. Any other port is the only one tried.
			var basePort = port == ANY_PORT ? 49152 : port;
			var lastPort = port == ANY_PORT ? 65535 : port;

			for (var currentPort = basePort; currentPort <= lastPort; currentPort++)
			{
				if (TryOpenPort(currentPort, out _listener))
				{
					_listener.BeginGetContext(OnHttpListenerGetContext, _listener);
					Port = currentPort;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The old callback is cleared before it is awaited, so it receives only this one false
		/// call.
		/// </summary>
		public async Task SetCallbackFunction(CallbackFunction callback)
		{
			var oldCallback = _callback;
			_callback = null;
			if (oldCallback != null)
				await oldCallback(false, null);

			_callback += callback;
		}

		/// <summary>
		/// Any exception while adding the prefix or starting closes the listener and yields false
		/// with a null listener.
		/// </summary>
		private bool TryOpenPort(int port, out HttpListener listener)
		{
			listener = new HttpListener();
			try
			{
				listener.Prefixes.Add($"http://{Address}:{port}/");
				listener.Start();
				return true;
			}
			catch (Exception)
			{
				listener.Close();
				listener = null;
				return false;
			}
		}

		private void OnHttpListenerGetContext(IAsyncResult result)
		{
			HttpListenerContext context;
			try
			{
				var listener = (HttpListener)result.AsyncState;
				context = listener.EndGetContext(result);
				// The next accept is queued before responding, so later requests are still served.
				listener.BeginGetContext(OnHttpListenerGetContext, listener);

				using (var sw = new StreamWriter(context.Response.OutputStream))
				{
					sw.Write(@"
                        <html>
                            <head>
                                <script>window.close()</script>
                            </head>
                            <body>
                                <p>You may now close this window</p>
                            </body>
                        </html>");
				}

				// Taking the callback out first means only the first request triggers it; later
				// requests just get the page. Exceptions from the callback end in the outer catch.
				Task.Run(async () =>
				{
					var oldCallback = _callback;
					_callback = null;
					if (oldCallback != null)
						await oldCallback(true, context.Request.QueryString);
				}).Wait();
			}
			catch {}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (_disposed) return;
			// Dropping the callback means any pending one is never invoked, not even with false.
			_callback = null;
			if (disposing && _listener != null)
			{
				_listener.Stop();
				_listener = null;
			}

			_disposed = true;
		}
	}
}
