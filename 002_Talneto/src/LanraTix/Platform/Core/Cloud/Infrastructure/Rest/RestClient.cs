#nullable enable
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Assets.Talneto.LanraTixPlatform.Platform.Core.Cloud.Api;
using Talneto.LanraTix.Platform.Core.Cloud.Api;
using Talneto.LanraTix.Platform.Core.Cloud.Repository;
using Talneto.LanraTix.Platform.Unity.Utils;
using JsonSerializer = Talneto.LanraTix.Platform.Core.Cloud.Repository.JsonSerializer;

namespace Talneto.LanraTix.Platform.Core.Cloud.Infrastructure.Rest
{
    internal sealed class RestClient : IRestClient
    {
        private readonly Func<SetRequestHeader, Task> m_authorization;
        
        public RestClient(string baseUrl, Func<SetRequestHeader, Task> authorization)
        {
            m_authorization = authorization;
            BaseUrl = baseUrl.TrimEnd('/');
        }

        public string BaseUrl { get; }

        public Task SetAuthorization(SetRequestHeader setter) => m_authorization(setter);

        public async Task<T?> Get<T>(string path, CancellationToken token)
        {
            var url = new Uri(BaseUrl + path);
            using var request = new HttpRequestMessage(HttpMethod.Get, url);

            return await SendJsonRequestAsync<T>(request, token);
        }

        public async Task<HttpResponseMessage> Get(string path, CancellationToken token)
        {
            var url = new Uri(BaseUrl + path);
            using var request = new HttpRequestMessage(HttpMethod.Get, url);

            return await SendRequestAsync(request, token);
        }

        public async Task<TResult?> Post<TResult>(string path, object? body, CancellationToken token)
        {
            var url = new Uri(BaseUrl + path);
            using var request =
                BuildJsonRequest(url, HttpMethod.Post,
                    body);
            return await SendJsonRequestAsync<TResult>(request, token);
        }

        public async Task<HttpResponseMessage> Post(string path, object? body, CancellationToken token)
        {
            var url = new Uri(BaseUrl + path);
            using var request =
                BuildJsonRequest(url, HttpMethod.Post,
                    body);
            return await SendRequestAsync(request, token);
        }

        public async Task<TResult?> PostForm<TResult>(string path, HttpContent form, CancellationToken token)
        {
            var url = new Uri(BaseUrl + path);
            using var request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Content = form;
            return await SendJsonRequestAsync<TResult>(request, token);
        }

        public async Task<HttpResponseMessage> PostForm(string path, HttpContent form, CancellationToken token)
        {
            var url = new Uri(BaseUrl + path);
            using var request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Content = form;
            return await SendRequestAsync(request, token);
        }

        public async Task<TResult?> Patch<TResult>(string path, object? body, CancellationToken token)
        {
            var url = new Uri(BaseUrl + path);
            using var request =
                BuildJsonRequest(url, HttpMethod.Patch,
                    body);
            return await SendJsonRequestAsync<TResult>(request, token);
        }

        public async Task<HttpResponseMessage> Patch(string path, object? body, CancellationToken token)
        {
            var url = new Uri(BaseUrl + path);
            using var request =
                BuildJsonRequest(url, HttpMethod.Patch,
                    body);
            return await SendRequestAsync(request, token);
        }

        public async Task<TResult?> Put<TResult>(string path, object? body, CancellationToken token)
        {
            var url = new Uri(BaseUrl + path);
            using var request =
                BuildJsonRequest(url, HttpMethod.Put,
                    body);
            return await SendJsonRequestAsync<TResult>(request, token);
        }

        public async Task<HttpResponseMessage> Put(string path, object? body, CancellationToken token)
        {
            var url = new Uri(BaseUrl + path);
            using var request = BuildJsonRequest(url, HttpMethod.Put, body);
            return await SendRequestAsync(request, token);
        }

        public async Task<HttpResponseMessage> Delete(string path, CancellationToken token)
        {
            var url = new Uri(BaseUrl + path);
            using var request = new HttpRequestMessage(HttpMethod.Delete, url);
            return await SendRequestAsync(request, token);
        }

        public async Task<T?> Delete<T>(string path, CancellationToken token = default)
        {
            var url = new Uri(BaseUrl + path);
            using var request = new HttpRequestMessage(HttpMethod.Delete, url);
            return await SendJsonRequestAsync<T>(request, token);
        }

        public async Task<HttpResponseMessage> Head(string path,
            CancellationToken token = default)
        {
            var url = new Uri(BaseUrl + path);
            using var request = new HttpRequestMessage(HttpMethod.Head, url);
            return await SendRequestAsync(request, token);
        }

        private static HttpRequestMessage BuildJsonRequest(Uri url, HttpMethod method, object? body)
        {
            var request = new HttpRequestMessage(method, url);

            if (body != null)
            {
                var json = JsonSerializer.Serialize(body);
                request.Content =
                    new StringContent(json, Encoding.UTF8,
                        ContentTypes.Application.Json.ToString());
            }

            return request;
        }

        private async Task<T?> SendJsonRequestAsync<T>(HttpRequestMessage request, CancellationToken token)
        {
            await SetAuthorization(((key, value) =>
            {
                request.Headers.Remove(key);

                if (!string.IsNullOrEmpty(value))
                    request.Headers.TryAddWithoutValidation(key, value);
                return;
            }));

            return await SendJsonRequest<T>(request, token);
        }

        public static async Task<T?> SendJsonRequest<T>(HttpRequestMessage request, CancellationToken token)
        {
            using var response = await SendRequest(request, token);

            if (token.IsCancellationRequested)
                return default;

            if (response.IsSuccessStatusCode)
            {
                #if UNITY_2020_1_OR_NEWER
                #pragma warning disable CS8603 // Possible null reference return.
                return JsonSerializer.Deserialize<T>(await response.Content.ReadAsStringAsync());
                #pragma warning restore CS8603 // Possible null reference return.
                #else
                return JsonSerializer.Deserialize<T>(await response.Content.ReadAsStringAsync());
                #endif
            }

            DebugTools.Log("JSON request failed: RequestURL " + request.RequestUri +
                           " | Result: " + response.ReasonPhrase + " | Code:" + response.StatusCode);
            throw new RestException(response.StatusCode, request.RequestUri!);
        }

        public async Task<HttpResponseMessage> SendRequestAsync(HttpRequestMessage request,
            CancellationToken token, int timeoutInMinutes = 5,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {
            await SetAuthorization(((key, value) =>
            {
                request.Headers.Remove(key);

                if (!string.IsNullOrEmpty(value))
                    request.Headers.TryAddWithoutValidation(key, value);
                return;
            }));

            return await SendRequest(request, token, timeoutInMinutes, completionOption);
        }

        public static async Task<HttpResponseMessage> SendRequest(HttpRequestMessage request, CancellationToken token,
            int timeoutInMinutes = 5, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {
            request.Headers.UserAgent.ParseAdd(Best.HTTP.Shared.HTTPManager.UserAgent);

            using var timeoutCts = new CancellationTokenSource(TimeSpan.FromMinutes(timeoutInMinutes));
            using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(token, timeoutCts.Token);
            try
            {
                
                return await HttpClientFactory.Create().SendAsync(request, completionOption, linkedCts.Token);
            }
            catch (TaskCanceledException e)
            {
                DebugTools.Log($"{request.RequestUri} was cancelled");
                throw;
            }
            catch (Exception e)
            {
                DebugTools.LogException(e);
                throw;
            }
        }
    }
}
