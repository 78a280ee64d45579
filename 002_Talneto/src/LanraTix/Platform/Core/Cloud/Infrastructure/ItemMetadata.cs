/*
 * Describes a downloaded body from its response headers: its media type, suggested file name and
 * length.
 */
using System;
using System.Net.Http;


// ReSharper disable once CheckNamespace
namespace Talneto.LanraTix.Platform.Core.Cloud.Infrastructure
{
    public class ItemMetadata
    {
        public string ContentType { get; set; }

        public string FileName { get; set; }

        public long Size { get; set; }

        public string GetExtension()
        {
            // Takes the media subtype, so "image/png" gives "png" and the fallback type gives
            // "octet-stream".
            return ContentType.Split('/')[1];
        }

        public static ItemMetadata FromResponse(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            // Missing headers yield the octet-stream type, a size of 0 and a null FileName.
            return new ItemMetadata
            {
                ContentType = response.Content.Headers.ContentType?.MediaType ?? "application/octet-stream",
                Size = response.Content.Headers.ContentLength ?? 0,
                FileName = response.Content.Headers.ContentDisposition?.FileName
            };
        }
    }
}
