// Stand-in for UnityEngine.Networking's UnityWebRequest (GET requests), its AsyncOperation and its
// download handlers. The transport is WebStandIn.cs: SendWebRequest starts a background fetch, and
// the request finishes on the game's thread, at the next frame's start or when isDone is read.
// Asset bundles: a downloaded file can't be read here, so a bundle request succeeds only for a
// URL the host registered in AssetBundle.Registered (as if Unity had it cached; no network is
// asked), and GetContent then gives AssetBundle.LoadFromFile(url). Any other bundle request fails:
// offline with the network error, online with a bundle-data error.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        UnityWebRequestAsyncOperation operation;
        Task<WebResponse> task;
        CancellationTokenSource cancel;
        WebResponse response;
        bool sent, disposed;

        public UnityWebRequest() { method = kHttpVerbGET; disposeDownloadHandlerOnDispose = true; }
        public UnityWebRequest(string url) : this() { this.url = url; }
        public UnityWebRequest(string url, string method) : this(url) { this.method = method; }
        /// <summary>
        /// The upload handler argument is ignored in this stub, unlike Unity, which keeps it as the
        /// request's uploadHandler.
        /// </summary>
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, object uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>Seconds before the request gives up; 0 leaves Engine.WebTimeoutSeconds.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; }

        public bool isDone { get { Poll(); return response != null; } }
        public string error { get { Poll(); return response == null ? null : response.error ?? (response.HttpError ? "HTTP/1.1 " + response.code + " " + response.reason : null); } }
        public bool isNetworkError { get { Poll(); return response != null && response.networkError; } }
        public bool isHttpError { get { Poll(); return response != null && response.HttpError; } }
        public float uploadProgress { get { return isDone ? 1f : (sent ? 0f : -1f); } }


        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed) throw new ObjectDisposedException("UnityWebRequest");
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; its state cannot be changed");
            sent = true;
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            cancel = new CancellationTokenSource();
            var bundle = downloadHandler as DownloadHandlerAssetBundle;
            if (bundle != null && url != null && AssetBundle.Registered.ContainsKey(url))
            {
                task = Task.FromResult(new WebResponse { code = 200, reason = "OK" });
            }
            else
            {
                // The method property is not passed on, so every request is sent as GET in this
                // stub, unlike Unity, which sends the verb that method holds.
                task = WebStandIn.Start(url, timeout, requestHeaders, cancel.Token);
            }
            WebStandIn.Watch(this);
            return operation;
        }

        [Obsolete("Use SendWebRequest")]
        public AsyncOperation Send() { return SendWebRequest(); }

        public void Abort()
        {
            if (!sent || response != null) return;
            cancel.Cancel();
            Finish(WebResponse.Fail("Request aborted"));
        }

        public void Dispose()
        {
            if (disposed) return;
            Abort();
            disposed = true;
            WebStandIn.Forget(this);
            if (disposeDownloadHandlerOnDispose && downloadHandler != null) downloadHandler.Dispose();
        }

        // On the game's thread: takes the result once the background fetch has ended.
        internal void Poll()
        {
            if (response != null || task == null || !task.IsCompleted) return;
            Finish(task.Status == TaskStatus.RanToCompletion ? task.Result : WebResponse.Fail("Unknown Error"));
        }

        void Finish(WebResponse result)
        {
            if (response != null) return;
            WebStandIn.Forget(this);
            if (downloadHandler != null && result.error == null && !result.HttpError)
            {
                string handlerError = downloadHandler.Receive(url, result.data);
                if (handlerError != null) result = new WebResponse { code = result.code, reason = result.reason, headers = result.headers, error = handlerError };
            }
            response = result;
            if (downloadHandler != null) downloadHandler.isDone = true;
            WebStandIn.Safely(operation.Complete);
        }

        // ---------------- Makers and helpers ----------------

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }

        public static UnityWebRequest GetAssetBundle(string uri) { return GetAssetBundle(uri, 0u); }
        public static UnityWebRequest GetAssetBundle(string uri, uint crc) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerAssetBundle(uri, crc), null); }
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerAssetBundle(uri, version, crc), null); }

        /// <summary>Form-URL encoding as Unity writes it: UTF-8, "+" for a space, lower-case hex.</summary>
        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s.Length == 0) return "";
            return System.Web.HttpUtility.UrlEncode(s, e ?? Encoding.UTF8);
        }
        public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
        public static string UnEscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            return System.Web.HttpUtility.UrlDecode(s, e ?? Encoding.UTF8);
        }
    }

    public class DownloadHandler : IDisposable
    {
        protected byte[] received;

        public bool isDone { get; internal set; }
        public byte[] data { get { return GetData(); } }
        public string text { get { return GetText(); } }

        protected virtual byte[] GetData() { return received; }
        protected virtual string GetText()
        {
            var bytes = GetData();
            if (bytes == null) return null;
            // As Unity: UTF-8, with a byte-order mark dropped.
            return new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
        }

        // Takes the body of a successful response; a non-null answer is the request's error.
        internal virtual string Receive(string url, byte[] body)
        {
            received = body;
            return null;
        }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) { return www.downloadHandler == null ? null : www.downloadHandler.text; }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        readonly string url;
        AssetBundle bundle;
        bool loaded;

        /// <summary>
        /// The crc argument is ignored in this stub, unlike Unity, which checks a nonzero CRC
        /// against the downloaded bundle and fails the request when they differ.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, uint crc) { this.url = url; }
        /// <summary>
        /// Version and crc are both ignored in this stub, unlike Unity, which uses the version for
        /// its bundle cache and checks a nonzero CRC.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, uint version, uint crc) { this.url = url; }

        /// <summary>The bundle, once the request has succeeded; null before or on failure.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (!isDone || !loaded) return null;
                return bundle;
            }
        }

        protected override byte[] GetData() { throw new NotSupportedException("Raw data access is not supported for asset bundles"); }
        protected override string GetText() { throw new NotSupportedException("String access is not supported for asset bundles"); }

        internal override string Receive(string requestUrl, byte[] body)
        {
            string key = requestUrl ?? url;
            if (key == null || !AssetBundle.Registered.ContainsKey(key))
                return "Failed to read data for the AssetBundle '" + key + "'.";
            bundle = AssetBundle.LoadFromFile(key);
            loaded = true;
            return null;
        }

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            if (www == null) throw new ArgumentNullException("www");
            var handler = www.downloadHandler as DownloadHandlerAssetBundle;
            if (handler == null) throw new InvalidOperationException("The UnityWebRequest has no DownloadHandlerAssetBundle");
            if (!www.isDone) return null;
            return handler.assetBundle;
        }
    }
}
