// Command line of the cloud stand-in:
//   dotnet run --project stubs/CloudServer -- [--urls http://127.0.0.1:5080] [--user demo@example.com] [--name "Demo User"]
//       [--role Admin] [--data <folder>] [--login-flow Code|DeviceCode] [--auto-approve] [--token-lifetime <seconds>]
// --urls: where to listen (default http://127.0.0.1:5080). --user: the one user's e-mail (default demo@example.com);
// --name: the user's display name. --role: a role the user's account holds (Admin: an administrator). --data: keep what clients send in this folder (default: in memory).
// --login-flow: the sign-in the config asks headsets for (default Code, the browser flow). --auto-approve: device codes
// need no visit to /device. --token-lifetime: seconds an access token lives (default 3600). Runs until Ctrl+C or SIGTERM.
using System;
using System.Threading.Tasks;

namespace CloudServer
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            string Arg(string name, string fallback)
            {
                var i = Array.IndexOf(args, name);
                return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
            }

            var url = Arg("--urls", "http://127.0.0.1:5080");
            var server = new CloudHost(Arg("--user", "demo@example.com"), Arg("--data", null), Arg("--name", null))
            {
                LoginFlow = Arg("--login-flow", "Code")
            };
            if (Arg("--role", null) is { } role) server.Accounts.Grant(role);
            server.Identity.AutoApprove = Array.IndexOf(args, "--auto-approve") >= 0;
            server.Identity.TokenLifetime = int.Parse(Arg("--token-lifetime", "3600"));
            await server.StartAsync(url);
            Console.WriteLine($"cloud stand-in on {server.Url} for {server.UserEmail}; sign in at {server.Url}/.well-known/openid-configuration");
            await server.WaitForShutdownAsync();
        }
    }
}
