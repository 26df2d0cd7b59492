/*
 * Runs a throwaway HTTP server for tests. It finds a free loopback port by briefly binding a
 * TcpListener to port 0, then starts an HttpListener on that port and serves from a background
 * loop. Each request is recorded under a lock and answered with the next queued response,
 * optionally gzip-compressed. Dispose closes the listener, which ends the loop.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace AlriRa.Tests;

/// <summary>
/// A local HTTP server on 127.0.0.1 that answers each request with the next of the given
/// responses and records what it was sent.
/// </summary>
internal sealed class HttpStub : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    private readonly Queue<(int Status, string Body)> responses;

    public List<(string Method, string Path, string Authorization, string Body)> Requests { get; } = new();

    public string Url { get; }

    /// <summary>Answers with gzip-compressed bodies.</summary>
    public bool Gzip { get; init; }

    public HttpStub(params (int Status, string Body)[] responses)
    {
        this.responses = new Queue<(int, string)>(responses);
        // Port 0 lets the OS pick a free port; the probe is stopped so HttpListener can bind the
        // same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = $"http://127.0.0.1:{port}/";
        listener.Prefixes.Add(Url);
        listener.Start();
        _ = Task.Run(ServeAsync);
    }

    /// <summary>
    /// Handles one request at a time, so responses go out in arrival order.
    /// </summary>
    private async Task ServeAsync()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                // GetContextAsync throws once the listener is closed, and this return is how the
                // loop ends.
                return;
            }
            using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
            string body = await reader.ReadToEndAsync();
            (int status, string text) = (404, "");
            // Locked because tests read Requests while this loop appends to it.
            lock (Requests)
            {
                Requests.Add((context.Request.HttpMethod, context.Request.Url!.AbsolutePath, context.Request.Headers["Authorization"], body));
                // The last response is peeked, not dequeued, so it repeats: with responses a and
                // b, requests get a, b, b, and so on. With none, the answer is 404 with an empty
                // body.
                if (responses.Count > 0)
                {
                    (status, text) = responses.Count > 1 ? responses.Dequeue() : responses.Peek();
                }
            }
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            if (Gzip)
            {
                var compressed = new MemoryStream();
                // The GZipStream must be disposed before ToArray so its final block is written.
                using (var gzip = new System.IO.Compression.GZipStream(compressed, System.IO.Compression.CompressionLevel.Fastest))
                {
                    gzip.Write(bytes);
                }
                bytes = compressed.ToArray();
                context.Response.AddHeader("Content-Encoding", "gzip");
            }
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        listener.Close();
    }
}
