using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace AlriRa.Tests.Updater
{
    /// <summary>
    /// Answers every request on a free 127.0.0.1 port with the body <see cref="respond"/> gives
    /// for the request path, until disposed.
    /// </summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Func<string, string> respond;

        public string Prefix { get; }

        public LocalServer(Func<string, string> respond)
        {
            this.respond = respond;

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Prefix = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Prefix);
            listener.Start();
            _ = Task.Run(ServeAsync);
        }

        private async Task ServeAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }

                var body = Encoding.UTF8.GetBytes(respond(context.Request.Url!.AbsolutePath));
                context.Response.ContentLength64 = body.Length;
                await context.Response.OutputStream.WriteAsync(body).ConfigureAwait(false);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
