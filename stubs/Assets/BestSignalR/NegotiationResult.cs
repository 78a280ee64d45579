// Stand-in for Best.SignalR.Messages.NegotiationResult (Best SignalR): the negotiate answer; the SignalR client behind the
// stand-in keeps its own, so no access token is exposed here.
namespace Best.SignalR
{
    public sealed class NegotiationResult
    {
        public string AccessToken { get; internal set; }
    }
}
