/*
 * Connects SignalR hub authentication to the REST client and adds undoable message subscriptions.
 * HeaderAuthenticator sets the Authorization header on each hub HTTP request from the negotiation
 * access token when one exists. Otherwise it lets the REST client write its own authorization
 * headers. HubConnectionEx wraps hub.On so that disposing the returned handle undoes the
 * subscription.
 */
using System;
using System.Threading.Tasks;
using Best.HTTP;
using Best.SignalR;
using Talneto.LanraTix.Platform.Core.Cloud.Api;
using Talneto.LanraTix.Platform.Core.Cloud.Infrastructure.Rest;
using Talneto.LanraTix.Platform.Core.Utils;
using Talneto.LanraTix.Platform.Unity.Utils;

namespace Talneto.LanraTix.Platform.Core.Cloud.Infrastructure.Hubs
{
    internal sealed class HeaderAuthenticator : IAuthenticationProvider
    {
        private readonly HubConnection m_connection;
        private readonly IRestClient m_restClient;

        public bool IsPreAuthRequired => false;

        public event OnAuthenticationSuccededDelegate? OnAuthenticationSucceded;

        public event OnAuthenticationFailedDelegate? OnAuthenticationFailed;

        public HeaderAuthenticator(HubConnection connection, IRestClient restClient)
        {
            m_connection = connection;
            m_restClient = restClient;
        }

        public void StartAuthentication()
        {
        }

        public void PrepareRequest(HTTPRequest request)
        {
            // Set authorization header
            if (m_connection.NegotiationResult?.AccessToken != null)
            {
                request.SetHeader(Authorization.Header, Authorization.CreateHeader(m_connection.NegotiationResult.AccessToken));
                return;
            }

            // Used before negotiation has produced a token: the REST client's authorization
            // delegate writes its headers through request.SetHeader.
            m_restClient.SetAuthorization(request.SetHeader);
        }

        public Uri PrepareUri(Uri uri)
        {
            return uri;
        }

        public void Cancel()
        {
        }
    }

    public static class HubConnectionEx
    {
        public static IDisposable OnSignalRMessage<T>(
            this HubConnection hub,
            string message,
            Func<T, Task> on
            )
        {
            hub.On<T>(message, async x => {
                await on(x);
            });

            // Disposing calls hub.Remove with the message name, so it unregisters by name rather
            // than by this particular callback.
            return Disposable.FromAction(()=> hub.Remove(message));
        }

        public static IDisposable OnSignalRMessage<T>(
            this HubConnection hub,
            string message,
            Action<T> on)
        {
            hub.On(message, on);

            return Disposable.FromAction(() => hub.Remove(message));
        }
    }
}
