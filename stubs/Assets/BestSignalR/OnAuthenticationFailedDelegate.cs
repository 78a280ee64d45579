// Stand-in for Best.SignalR.OnAuthenticationFailedDelegate (Best SignalR).
namespace Best.SignalR
{
    public delegate void OnAuthenticationFailedDelegate(IAuthenticationProvider provider, string reason);
}
