/*
 * Reports a failed HTTP call, keeping its status code and URI and also putting both into the
 * message.
 */
using System;
using System.Net;

namespace Talneto.LanraTix.Platform.Core.Cloud.Infrastructure.Rest
{
    public sealed class RestException : Exception
    {
        public RestException(HttpStatusCode code, Uri uri) : base(BuildMessage(code, uri))
        {
            StatusCode = code;
            RequestUri = uri;
        }

        public Uri RequestUri { get; }

        public HttpStatusCode StatusCode { get; }

        private static string BuildMessage(HttpStatusCode code, Uri uri)
            => $"{uri} returned HTTP status code: {code}";
    }
}
