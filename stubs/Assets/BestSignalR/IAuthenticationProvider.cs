// Stand-in for Best.SignalR.IAuthenticationProvider (Best SignalR): adds authentication to the hub's requests.
using System;
using Best.HTTP;

namespace Best.SignalR
{
    public interface IAuthenticationProvider
    {
        bool IsPreAuthRequired { get; }
        event OnAuthenticationSuccededDelegate OnAuthenticationSucceded;
        event OnAuthenticationFailedDelegate OnAuthenticationFailed;
        void StartAuthentication();
        void PrepareRequest(HTTPRequest request);
        Uri PrepareUri(Uri uri);
        void Cancel();
    }
}
