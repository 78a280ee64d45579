// Stand-in for Best.SignalR.HubOptions (Best SignalR): connection options.
namespace Best.SignalR
{
    public sealed class HubOptions
    {
        public bool SkipNegotiation { get; set; }
    }
}
