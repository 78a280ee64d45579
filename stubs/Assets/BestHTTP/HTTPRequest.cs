// Stand-in for Best.HTTP.HTTPRequest (Best HTTP): a request's URI and headers; the SignalR stand-in copies them onto HttpClient's requests.
using System;
using System.Collections.Generic;

namespace Best.HTTP
{
    public class HTTPRequest
    {
        public HTTPRequest(Uri uri) { Uri = uri; }

        public Uri Uri { get; }
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public void SetHeader(string name, string value) => Headers[name] = value;
    }
}
