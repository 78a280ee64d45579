// Stand-in for Photon.Realtime.AuthenticationValues (Photon Realtime): the user id sent on connect.
namespace Photon.Realtime
{
    public class AuthenticationValues
    {
        public string UserId { get; set; }

        public AuthenticationValues() { }
        public AuthenticationValues(string userId) { UserId = userId; }
    }
}
