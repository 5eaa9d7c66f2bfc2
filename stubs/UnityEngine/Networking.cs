// Stand-in for the Unity engine (UnityEngine.Networking, UnityEngine.WWW): requests done for real
// through HttpClient, so http_proxy applies; file:// URLs are read from disk.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes;

        public byte[] data
        {
            get { return bytes; }
        }

        public string text
        {
            get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        private readonly string method;
        private readonly byte[] body;
        private readonly string contentType;
        private UnityWebRequestAsyncOperation operation;

        private UnityWebRequest(string url, string method, byte[] body, string contentType)
        {
            this.url = url;
            this.method = method;
            this.body = body;
            this.contentType = contentType;
            downloadHandler = new DownloadHandler();
        }

        public string url { get; }
        /// <summary>Seconds; 0 waits without limit.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone
        {
            get { return operation != null && operation.isDone; }
        }

        public float downloadProgress
        {
            get { return operation == null ? 0f : operation.progress; }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET", null, null);
        }

        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            return new UnityWebRequest(uri, "POST", Encoding.UTF8.GetBytes(postData), contentType);
        }

        /// <summary>
        /// Calling this again starts a second request here, while Unity throws once a request has
        /// been sent.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            operation = new UnityWebRequestAsyncOperation();
            var op = operation;
            Task.Run(async () =>
            {
                var result = await Fetch.Run(url, method, body, contentType, timeout, p => op.progressValue = p);
                downloadHandler.bytes = result.Bytes;
                error = result.Error;
                responseCode = result.Code;
                op.done = true;
            });
            return operation;
        }

        /// <summary>
        /// Does nothing here, so a sent request runs to its end; Unity's Dispose cleans up the
        /// request's resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    internal sealed class FetchResult
    {
        public byte[] Bytes;
        public string Error;
        public long Code;
    }

    /// <summary>One request, as UnityWebRequest and WWW make it.</summary>
    internal static class Fetch
    {
        public static async Task<FetchResult> Run(string url, string method, byte[] body, string contentType, int timeoutSeconds, Action<float> progress)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    var path = Uri.UnescapeDataString(new Uri(url).AbsolutePath);
                    if (!File.Exists(path))
                    {
                        return new FetchResult { Error = "Cannot connect to destination host", Code = 0 };
                    }
                    return new FetchResult { Bytes = await File.ReadAllBytesAsync(path), Code = 200 };
                }

                using (var handler = new HttpClientHandler())
                using (var client = new HttpClient(handler))
                {
                    client.Timeout = timeoutSeconds > 0 ? TimeSpan.FromSeconds(timeoutSeconds) : Timeout.InfiniteTimeSpan;
                    var request = new HttpRequestMessage(new HttpMethod(method), url);
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                    {
                        var length = response.Content.Headers.ContentLength;
                        var buffer = new MemoryStream();
                        using (var stream = await response.Content.ReadAsStreamAsync())
                        {
                            var chunk = new byte[16384];
                            int read;
                            while ((read = await stream.ReadAsync(chunk, 0, chunk.Length)) > 0)
                            {
                                buffer.Write(chunk, 0, read);
                                if (length > 0)
                                {
                                    progress((float)buffer.Length / length.Value);
                                }
                            }
                        }
                        var result = new FetchResult { Bytes = buffer.ToArray(), Code = (long)response.StatusCode };
                        if (!response.IsSuccessStatusCode)
                        {
                            result.Error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                        return result;
                    }
                }
            }
            catch (TaskCanceledException)
            {
                return new FetchResult { Error = "Request timeout" };
            }
            catch (Exception e)
            {
                return new FetchResult { Error = e.GetBaseException().Message };
            }
        }
    }
}
