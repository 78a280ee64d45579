/*
 * Downloads a remote item into a local cache file and tells whether that file is usable. The
 * constructor cleans the folder and file name, creates the folder and fixes FileName.
 * DownloadAsync and ThumbnailAsync fetch the subclass's URL through IRestClient, overwrite
 * FileName with the body and return metadata taken from the response headers. A failed attempt
 * deletes the partial file and tries again.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Cloud.Api;
using Talneto.LanraTix.Platform.Unity.Utils;


// ReSharper disable once CheckNamespace
namespace Talneto.LanraTix.Platform.Core.Cloud.Infrastructure
{
    public abstract class CloudItem<T>
    {
        private readonly IRestClient m_client;

        protected CloudItem(IRestClient client, T item, string folder, string fileName)
        {
            m_client = client;
            // Each invalid path character in the folder becomes an underscore, while invalid
            // file-name characters are simply dropped, so a file name of "a/b.png" becomes
            // "ab.png".
            folder = string.Join("_", folder.Split(Path.GetInvalidPathChars()));
            fileName = string.Concat(fileName.Split(Path.GetInvalidFileNameChars()));

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            FileName = Path.Combine(folder, fileName);
            Item = item;
        }

        public string FileName { get; }

        public T Item { get; set; }

        public string GroupName { get; protected set; }

        public bool IsAvailable()
        {
            var file = new FileInfo(FileName);
            // A missing file is never passed to the subclass check.
            return file.Exists && ValidateCachedFile(file);
        }

        public Task<ItemMetadata> DownloadAsync(CancellationToken token = default)
        {
            return DownloadWithRetryAsync(GetUrl(), token, 0);
        }

        public Task<ItemMetadata> ThumbnailAsync(CancellationToken token = default)
        {
            return DownloadWithRetryAsync(GetThumbnailUrl(), token, 0);
        }

        protected virtual Uri GetThumbnailUrl()
        {
            // Keeps any existing query parameters and adds or overwrites thumbnail=true, so
            // "…?id=7" becomes "…?id=7&thumbnail=true".
            var uriBuilder = new UriBuilder(GetUrl());
            var queryParams = System.Web.HttpUtility.ParseQueryString(uriBuilder.Query);
            queryParams["thumbnail"] = "true";
            uriBuilder.Query = queryParams.ToString();
            return uriBuilder.Uri;
        }

        private async Task<ItemMetadata> DownloadWithRetryAsync(Uri url, CancellationToken token, int retries)
        {
            try
            {
                using var request = new HttpRequestMessage(HttpMethod.Get, url);
                // Credentials are attached only to URLs under the client's BaseUrl, so a redirect
                // to another host is fetched without them.
                if (url.ToString().StartsWith(m_client.BaseUrl, StringComparison.OrdinalIgnoreCase))
                {
                    await m_client.SetAuthorization(request.Headers.Add);
                }

                using var response =
                    await m_client.SendRequestAsync(request, token, 120, HttpCompletionOption.ResponseHeadersRead);
                if (response.IsSuccessStatusCode)
                {
                    using var stream = await response.Content.ReadAsStreamAsync();
                    // FileMode.Create truncates any earlier file, and the stream is opened for
                    // asynchronous writes with an 80 KB buffer that matches the copy below.
                    using var file = new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.None,
                        80 * 1024, true);
                    await stream.CopyToAsync(file, 80 * 1024, token);
                    return ItemMetadata.FromResponse(response);
                }

                switch (response.StatusCode)
                {
                    case System.Net.HttpStatusCode.Found:
                        var path = response.Headers.Location;
                        // A redirect follows Location with a fresh retry count, so each hop gets
                        // its own set of attempts.
                        return await DownloadWithRetryAsync(path, token, 0);
                    case System.Net.HttpStatusCode.NotFound:
                        // Not found is final: nothing is retried and the caller gets null.
                        return null;
                    default:
                        if (retries == 4)
                        {
                            DebugTools.LogError($"Request failed: {request.RequestUri} msg: {response.ReasonPhrase}");
                        }

                        break;
                }
            }
            catch (TaskCanceledException)
            {
                // ignored
            }
            catch (Exception e)
            {
                DebugTools.LogException(e);
            }


            return await Retry();

            async Task<ItemMetadata> Retry()
            {
                // Removes any partial file before trying again, so a broken download is never left
                // looking cached.
                Delete();

                if (token.IsCancellationRequested)
                {
                    return null;
                }

                // Because retries starts at 0, this allows up to six attempts per URL before the
                // method gives up with null.
                if (retries < 5)
                {
                    return await DownloadWithRetryAsync(url, token, retries + 1);
                }

                return null;
            }
        }

        protected abstract bool ValidateCachedFile(FileInfo file);
        protected abstract Uri GetUrl();

        /// <summary>
        /// Errors while deleting are logged and swallowed, so callers never see an exception from
        /// here.
        /// </summary>
        public void Delete()
        {
            try
            {
                if (File.Exists(FileName))
                {
                    File.Delete(FileName);
                }
            }
            catch (Exception e)
            {
                DebugTools.LogException(e);
            }
        }
    }
}
