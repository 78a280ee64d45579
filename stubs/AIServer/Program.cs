// Command line of the AI service stand-in: dotnet run --project stubs/AIServer -- [--urls http://127.0.0.1:5090]
// The app reaches it when the engine stand-in's host map sends the AI service's host here:
// TALNETO_HOST_MAP=api.openai.com=http://127.0.0.1:5090. Runs until Ctrl+C or SIGTERM.
using System;
using System.Threading.Tasks;

namespace AIServer
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var i = Array.IndexOf(args, "--urls");
            var server = new AIHost();
            await server.StartAsync(i >= 0 && i + 1 < args.Length ? args[i + 1] : "http://127.0.0.1:5090");
            Console.WriteLine($"AI service stand-in on {server.Url}");
            await server.WaitForShutdownAsync();
        }
    }
}
