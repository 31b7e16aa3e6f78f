// Stand-in for the engine's web transport, shared by UnityWebRequest and WWW. A request runs on a
// background task through HttpClient (file:// URLs read the file); the game's thread only looks at
// the finished task: UnityWebRequests waiting to finish are checked at the start of each frame's
// Update (Engine.BeforeUpdate) and whenever the game reads isDone, and only then is the result
// copied and the AsyncOperation completed. With no network, requests fail as on a phone that is
// offline, after at most Engine.WebTimeoutSeconds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>The longest a web request may take before it fails with "Request timeout".</summary>
        public static float WebTimeoutSeconds = 5f;
    }
}

namespace UnityEngine.Networking
{
    // What came back: the status, body and headers, or the error Unity would report.
    internal sealed class WebResponse
    {
        public long code;
        public string reason = "";
        public byte[] data = new byte[0];
        public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string error;
        public bool networkError;

        public bool HttpError { get { return error == null && code >= 400; } }

        public static WebResponse Fail(string error) { return new WebResponse { error = error, networkError = true }; }
    }

    internal static class WebStandIn
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = true })
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        static readonly List<UnityWebRequest> pending = new List<UnityWebRequest>();
        static bool hooked;

        /// <summary>Starts fetching a URL. Called on the game's thread; the task runs elsewhere.</summary>
        public static Task<WebResponse> Start(string url, int timeoutSeconds, IDictionary<string, string> requestHeaders, CancellationToken abort)
        {
            Uri uri;
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri))
                return Task.FromResult(WebResponse.Fail("Malformed URL"));
            if (uri.IsFile)
            {
                string path = uri.LocalPath;
                return Task.Run(() => ReadFile(path));
            }
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                return Task.FromResult(WebResponse.Fail("Unsupported Protocol"));
            float limit = Engine.WebTimeoutSeconds;
            if (timeoutSeconds > 0 && timeoutSeconds < limit) limit = timeoutSeconds;
            var headers = requestHeaders == null ? null : requestHeaders.ToArray();
            return Task.Run(() => Http(uri, TimeSpan.FromSeconds(Math.Max(0.1f, limit)), headers, abort));
        }

        static WebResponse ReadFile(string path)
        {
            try
            {
                return new WebResponse { code = 0, data = File.ReadAllBytes(path) };
            }
            catch (Exception)
            {
                return WebResponse.Fail("Cannot connect to destination host");
            }
        }

        static async Task<WebResponse> Http(Uri uri, TimeSpan limit, KeyValuePair<string, string>[] requestHeaders, CancellationToken abort)
        {
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(abort))
            {
                cts.CancelAfter(limit);
                try
                {
                    using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
                    {
                        if (requestHeaders != null)
                            foreach (var h in requestHeaders) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        using (var response = await client.SendAsync(request, cts.Token).ConfigureAwait(false))
                        {
                            var result = new WebResponse
                            {
                                code = (int)response.StatusCode,
                                reason = response.ReasonPhrase ?? "",
                                data = await response.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false)
                            };
                            result.headers["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + result.code + " " + result.reason;
                            foreach (var h in response.Headers.Concat(response.Content.Headers))
                                result.headers[h.Key] = string.Join(", ", h.Value);
                            return result;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    return WebResponse.Fail(abort.IsCancellationRequested ? "Request aborted" : "Request timeout");
                }
                catch (HttpRequestException ex)
                {
                    return WebResponse.Fail(ex.HttpRequestError == HttpRequestError.NameResolutionError
                        ? "Cannot resolve destination host"
                        : "Cannot connect to destination host");
                }
                catch (Exception)
                {
                    return WebResponse.Fail("Unknown Error");
                }
            }
        }

        // ---------------- Finishing on the game's thread ----------------

        public static void Watch(UnityWebRequest request)
        {
            if (!hooked)
            {
                hooked = true;
                Engine.BeforeUpdate += Poll;
            }
            if (!pending.Contains(request)) pending.Add(request);
        }

        public static void Forget(UnityWebRequest request) { pending.Remove(request); }

        static void Poll()
        {
            foreach (var request in pending.ToArray()) request.Poll();
        }

        /// <summary>Runs a game callback; what it throws is reported as Unity does and the frame goes on.</summary>
        public static void Safely(Action action)
        {
            try { action(); }
            catch (Exception ex) { Engine.Report(ex); }
        }
    }
}
