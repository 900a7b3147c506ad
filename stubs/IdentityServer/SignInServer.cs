// Stand-in for the sign-in service: serves SignInService's endpoints over HTTP on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace IdentityServer
{
    public class SignInServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly SignInService _service;

        public SignInServer(SignInService service, int port)
        {
            _service = service;
            BaseAddress = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(BaseAddress + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string BaseAddress { get; }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            var reply = _service.Handle(request.HttpMethod, request.Url, request.Headers["Authorization"], body);
            var response = context.Response;
            response.StatusCode = reply.Status;
            if (reply.Location != null)
            {
                response.RedirectLocation = reply.Location;
            }
            var bytes = Encoding.UTF8.GetBytes(reply.Json ?? "");
            response.ContentType = "application/json";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
