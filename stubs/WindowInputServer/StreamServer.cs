// Stand-in for the window-input stream server: subscribers connect to /ws/<stream> (websocket), and every envelope
// POSTed to /publish/<stream> (or written to standard input as "<stream> <envelope json>") is relayed to them as text.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace WindowInputServer
{
    public sealed class StreamServer
    {
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<WebSocket, SemaphoreSlim>> m_Streams = new();
        private WebApplication m_App;

        public async Task StartAsync(string url)
        {
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            m_App = builder.Build();
            m_App.UseWebSockets();
            m_App.Map("/ws/{stream}", (Func<HttpContext, string, Task>)SubscribeAsync);
            m_App.MapPost("/publish/{stream}", async (HttpContext context, string stream) =>
            {
                using var reader = new StreamReader(context.Request.Body, Encoding.UTF8);
                return Results.Ok(await PublishAsync(stream, await reader.ReadToEndAsync()));
            });
            await m_App.StartAsync();
        }

        public Task StopAsync() => m_App.StopAsync();

        public int SubscriberCount(string stream) => m_Streams.TryGetValue(stream, out var s) ? s.Count : 0;

        /// <summary>Sends the envelope text to every subscriber of the stream; returns how many it reached.</summary>
        public async Task<int> PublishAsync(string stream, string envelope)
        {
            if (!m_Streams.TryGetValue(stream, out var subscribers)) return 0;
            var bytes = Encoding.UTF8.GetBytes(envelope);
            var sent = 0;
            foreach (var (socket, gate) in subscribers.ToArray())
            {
                await gate.WaitAsync();
                try
                {
                    await socket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
                    sent++;
                }
                catch (WebSocketException) { subscribers.TryRemove(socket, out _); }
                finally { gate.Release(); }
            }
            return sent;
        }

        private async Task SubscribeAsync(HttpContext context, string stream)
        {
            if (!context.WebSockets.IsWebSocketRequest) { context.Response.StatusCode = 400; return; }
            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            var subscribers = m_Streams.GetOrAdd(stream, _ => new());
            subscribers[socket] = new SemaphoreSlim(1, 1);
            var buffer = new byte[1024];
            using var stop = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted, m_App.Lifetime.ApplicationStopping);
            try
            {
                // Subscribers only listen; reading keeps the connection until the client closes it or the server stops.
                while (socket.State == WebSocketState.Open)
                {
                    var result = await socket.ReceiveAsync(buffer, stop.Token);
                    if (result.MessageType == WebSocketMessageType.Close) break;
                }
            }
            catch (Exception e) when (e is OperationCanceledException || e is WebSocketException) { }
            finally { subscribers.TryRemove(socket, out _); }
        }

        public static async Task Main(string[] args)
        {
            var url = args.Length > 0 ? args[0] : "http://127.0.0.1:18090";
            var server = new StreamServer();
            await server.StartAsync(url);
            Console.WriteLine($"window-input server on {url}: subscribe at /ws/<stream>, publish with POST /publish/<stream> or stdin lines '<stream> <envelope>'");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var space = line.IndexOf(' ');
                if (space > 0) Console.WriteLine($"sent to {await server.PublishAsync(line[..space], line[(space + 1)..])}");
            }
            await Task.Delay(Timeout.Infinite);
        }
    }
}
