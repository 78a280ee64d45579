/*
 * Holds one process-wide HttpClient and replaces it whenever the certificate-acceptance flag
 * changes. Create returns that same shared instance rather than a new client, so a reference taken
 * before a change points to a client that has been disposed.
 */
using System;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;


namespace Talneto.LanraTix.Platform.Core.Cloud.Infrastructure.Rest
{
    public static class HttpClientFactory
    {
        private static bool _acceptAllCerts;

        /// <summary>
        /// Built when the type loads, using the flag's default value of false.
        /// </summary>
        private static HttpClient _sharedClient = CreateClient(acceptAllCerts: false);

        /// <summary>
        /// Set true to make the shared HttpClient ignore TLS certificate errors.
        /// Changing this rebuilds the shared client.
        /// </summary>
        public static bool AcceptAllCerts
        {
            get => Volatile.Read(ref _acceptAllCerts);
            set
            {
                var previous = Volatile.Read(ref _acceptAllCerts);
                // An unchanged value raises no event and keeps the current client.
                if (previous == value) return;
                Volatile.Write(ref _acceptAllCerts, value);
                // Handlers run before the rebuild, so reading Shared inside them still gives the
                // old client.
                AcceptAllCertsChanged?.Invoke(value);
                RebuildSharedClient();
            }
        }

        /// <summary>
        /// Raised whenever <see cref="AcceptAllCerts"/> changes.
        /// </summary>
        public static event Action<bool> AcceptAllCertsChanged;

        public static HttpClient Create() => Shared;

        /// <summary>
        /// The long-lived, shared <see cref="HttpClient"/>.
        /// </summary>
        public static HttpClient Shared => Volatile.Read(ref _sharedClient);

        private static void RebuildSharedClient()
        {
            var fresh = CreateClient(AcceptAllCerts);
            // The swap is atomic, so concurrent readers see either the old client or the new one,
            // never a half-built one.
            var stale = Interlocked.Exchange(ref _sharedClient, fresh);
            stale.Dispose();
        }

        private static HttpClient CreateClient(bool acceptAllCerts)
        {
            var handler = new HttpClientHandler();
            if (acceptAllCerts)
            {
                handler.ServerCertificateCustomValidationCallback = AcceptAnyServerCert;
            }

            return new HttpClient(handler)
            {
                Timeout = Timeout.InfiniteTimeSpan
            };
        }

        private static bool AcceptAnyServerCert(HttpRequestMessage _, X509Certificate2 __, X509Chain ___,
            SslPolicyErrors ____)
        {
            return true;
        }
    }
}
