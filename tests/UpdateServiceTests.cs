/*
 * Drives FindUpdateAsync against a local one-shot HTTP server to check which answers count as an
 * offered update, and that an unreachable server yields null.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using inNote.Models;
using inNote.Services;
using Xunit;

namespace inNote.Tests
{
    public class UpdateServiceTests
    {
        // A one-request server on 127.0.0.1 that answers the given text.
        private static async Task<(string Version, string Changelog)?> AskServerAsync(string answer, string ignoredVersion = "")
        {
            // Port 0 lets the system choose a free port, read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task serve = Task.Run(async () =>
            {
                using TcpClient client = await listener.AcceptTcpClientAsync();
                using NetworkStream stream = client.GetStream();
                var reader = new StreamReader(stream);
                // Reads and discards the request up to the blank line that ends its headers, or
                // until the stream ends.
                while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }
                byte[] body = Encoding.UTF8.GetBytes(answer);
                // Content-Length and Connection: close let the client read exactly the body and
                // finish.
                await stream.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
                await stream.WriteAsync(body);
            });

            var config = new AppConfig { UpdateUrl = $"http://127.0.0.1:{port}/version.txt", IgnoredVersion = ignoredVersion };
            var update = await UpdateService.FindUpdateAsync(config);
            // Awaited after the request so an exception in the server task fails the test.
            await serve;
            listener.Stop();
            return update;
        }

        [Fact]
        public async Task NewerVersionIsOfferedWithItsChangelog()
        {
            var update = await AskServerAsync("9.2.0\nFaster start.\nNew colours.");

            Assert.NotNull(update);
            Assert.Equal("9.2.0", update.Value.Version);
            // Splitting at the first newline keeps the rest intact, inner newline included.
            Assert.Equal("Faster start.\nNew colours.", update.Value.Changelog);
        }

        [Fact]
        public async Task IgnoredOrNotNewerVersionIsNotOffered()
        {
            Assert.Null(await AskServerAsync("9.2.0\nFaster start.", ignoredVersion: "9.2.0"));
            Assert.Null(await AskServerAsync("1.0.0\nThe running version."));
            // Version.TryParse fails, so nothing is offered even with no ignored version.
            Assert.Null(await AskServerAsync("not a version"));
        }

        [Fact]
        public async Task UnreachableServerOffersNothing()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener leaves a port with nothing listening, so the request fails and
            // FindUpdateAsync's catch returns null.
            listener.Stop();

            var config = new AppConfig { UpdateUrl = $"http://127.0.0.1:{port}/version.txt" };
            Assert.Null(await UpdateService.FindUpdateAsync(config));
        }
    }
}
