// Stand-in for Best.SignalR.JsonProtocol (Best SignalR): the JSON hub protocol with the encoder that turns values into JSON.
namespace Best.SignalR
{
    public sealed class JsonProtocol
    {
        public JsonProtocol(IEncoder encoder) { Encoder = encoder; }

        public IEncoder Encoder { get; }
    }
}
