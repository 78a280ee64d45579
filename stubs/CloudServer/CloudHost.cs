// Stand-in for the product's cloud, as its client code calls it: REST API under /api/v2, repository under /api/v3,
// the /hubs/posts hub and sign-in, for one user. Usable in-process (StartAsync/StopAsync) or from Program.Main.
// Every /api and /hubs request but isAlive and config needs a bearer token this server issued (401 otherwise).
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace CloudServer
{
    public sealed class CloudHost
    {
        private WebApplication m_app;

        /// <param name="user">The user's e-mail (the name is its part before '@' unless given).</param>
        /// <param name="dataFolder">Where to keep what clients send; null keeps it in memory.</param>
        public CloudHost(string user, string dataFolder = null, string name = null)
        {
            UserEmail = user;
            UserName = name ?? user.Split('@')[0];
            Store = new Store(dataFolder);
            Identity = new Identity(this);
            Accounts = new Accounts(this);
            Projects = new Projects(this);
            Repository = new Repository(this);
        }

        public string UserEmail { get; }
        public string UserName { get; }
        public Store Store { get; }
        public Identity Identity { get; }
        public Accounts Accounts { get; }
        public Projects Projects { get; }
        public Repository Repository { get; }
        public PostsHub.Events Events { get; private set; }

        /// <summary>The sign-in the config asks the headset client for: "DeviceCode" or "Code" (browser).</summary>
        public string LoginFlow { get; set; } = "Code";

        /// <summary>Tests' switch: a request it matches is answered 503 Service Unavailable (a failed download).</summary>
        public Func<HttpRequest, bool> Fails { get; set; }

        /// <summary>The address the server listens on, once started.</summary>
        public string Url => m_app?.Urls.FirstOrDefault();

        public async Task StartAsync(string url)
        {
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = null);
            builder.Services.Configure<FormOptions>(o => o.MultipartBodyLengthLimit = long.MaxValue);
            builder.Services.AddSingleton(this);
            builder.Services.AddSignalR().AddJsonProtocol(o => o.PayloadSerializerOptions.PropertyNamingPolicy = null);
            m_app = builder.Build();
            Events = new PostsHub.Events(m_app.Services.GetRequiredService<IHubContext<PostsHub>>());
            m_app.UseWebSockets();
            m_app.Use(async (context, next) =>
            {
                if (NeedsToken(context.Request.Path) && !Identity.IsValid(Bearer(context.Request)))
                {
                    context.Response.StatusCode = 401;
                    return;
                }
                if (Fails?.Invoke(context.Request) == true)
                {
                    context.Response.StatusCode = 503;
                    return;
                }
                try { await next(); }
                catch (Exception e)
                {
                    Console.Error.WriteLine($"{context.Request.Method} {context.Request.Path}: {e}");
                    if (!context.Response.HasStarted) context.Response.StatusCode = 500;
                }
            });
            Identity.Map(m_app);
            Accounts.Map(m_app);
            Projects.Map(m_app);
            Repository.Map(m_app);
            new Files(this).Map(m_app);
            new Posts(this).Map(m_app);
            new Rooms(this).Map(m_app);
            m_app.MapHub<PostsHub>("/hubs/posts");
            await m_app.StartAsync();
        }

        // Disposed too, so the host's file watchers (one inotify instance each) are not left behind.
        public async Task StopAsync() { await m_app.StopAsync(); await m_app.DisposeAsync(); }

        /// <summary>Until Ctrl+C or SIGTERM stops the server.</summary>
        public Task WaitForShutdownAsync() => m_app.WaitForShutdownAsync();

        private static bool NeedsToken(PathString path) =>
            path.StartsWithSegments("/hubs") || path.StartsWithSegments("/api") &&
            !path.StartsWithSegments("/api/v2/isAlive") && !path.StartsWithSegments("/api/v2/config");

        /// <summary>The bearer token of the header, or of the access_token query (SignalR's way for browsers).</summary>
        private static string Bearer(HttpRequest r)
        {
            var header = r.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : r.Query["access_token"];
        }
    }
}
