// Stand-in for Best.SignalR.OnAuthenticationSuccededDelegate (Best SignalR).
namespace Best.SignalR
{
    public delegate void OnAuthenticationSuccededDelegate(IAuthenticationProvider provider);
}
