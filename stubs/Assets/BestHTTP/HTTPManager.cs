// Stand-in for Best.HTTP.Shared.HTTPManager (Best HTTP): the process-wide User-Agent.
namespace Best.HTTP.Shared
{
    public static class HTTPManager
    {
        public static string UserAgent { get; set; } = "Best.HTTP";
    }
}
