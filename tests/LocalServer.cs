/*
 * Runs a loopback TCP listener on a free port and makes it WebRequest.DefaultWebProxy, so proxied
 * requests arrive here with the absolute URL in the request line. A background loop accepts
 * connections and serves each on its own task. Each task reads the header, records the URL, writes
 * the status and body from the test's reply function, and then closes. Dispose stops the listener,
 * which ends the accept loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Tests
{
    /// <summary>
    /// A web server on 127.0.0.1 that the program reaches as its proxy (WebRequest.DefaultWebProxy),
    /// so no request leaves this machine. It answers each absolute URL with the test's reply.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the operating system choose a free port, which is read back from
        /// LocalEndpoint after Start.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly Func<string, (int status, byte[] body)> reply;
        /// <summary>
        /// Written from serving tasks, so any reader should lock it the way Serve does.
        /// </summary>
        public readonly List<string> requests = new List<string>();

        public LocalServer(Func<string, (int status, byte[] body)> reply)
        {
            this.reply = reply;
            listener.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            Task.Run(Accept);
        }

        async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                // Stopping the listener makes the pending accept throw, which ends the loop.
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                var head = new StringBuilder();
                var buffer = new byte[4096];
                // Reads until the blank line that ends the headers and does not read any request
                // body. A connection closed before that line returns with no reply.
                while (!head.ToString().Contains("\r\n\r\n"))
                {
                    int n = stream.Read(buffer, 0, buffer.Length);
                    if (n == 0) return;
                    head.Append(Encoding.ASCII.GetString(buffer, 0, n));
                }
                // The second space-separated token of the request line is the request target,
                // which is the absolute URL when the client goes through a proxy.
                string url = head.ToString().Split(' ')[1];
                lock (requests) requests.Add(url);
                var (status, body) = reply(url);
                // Content-Length and Connection: close tell the client where the body ends; the
                // reason phrase is always "Reply".
                stream.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {status} Reply\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
                stream.Write(body);
            }
        }

        public static byte[] Text(string text) => Encoding.UTF8.GetBytes(text);

        public void Dispose() => listener.Stop();
    }
}
