// Stand-in for UnityEngine.WWW (the old web request): it starts fetching when made, through the
// same transport as UnityWebRequest (WebStandIn.cs), and is a CustomYieldInstruction that keeps a
// coroutine waiting until the fetch has ended. The result is taken on the game's thread when
// isDone (or keepWaiting, or any result) is read. error is null while waiting and on success.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<WebResponse> task;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        WebResponse response;
        bool disposed;

        public WWW(string url)
        {
            this.url = url;
            task = WebStandIn.Start(url, 0, null, cancel.Token);
        }

        public string url { get; private set; }
        public bool isDone { get { Poll(); return response != null; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public float uploadProgress { get { return isDone ? 1f : 0f; } }
        public override bool keepWaiting { get { return !isDone; } }

        public string error
        {
            get
            {
                if (!isDone) return null;
                if (response.error != null) return response.error;
                return response.code >= 400 ? response.code + " " + response.reason : null;
            }
        }

        public byte[] bytes { get { return isDone ? response.data : new byte[0]; } }
        public string text { get { return new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); } }

        public Dictionary<string, string> responseHeaders
        {
            get { return isDone ? response.headers : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase); }
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            if (response == null)
            {
                cancel.Cancel();
                response = WebResponse.Fail("Request aborted");
            }
        }

        void Poll()
        {
            if (response != null || !task.IsCompleted) return;
            response = task.Status == TaskStatus.RanToCompletion ? task.Result : WebResponse.Fail("Unknown Error");
        }

        public static string EscapeURL(string s) { return UnityWebRequest.EscapeURL(s); }
        public static string EscapeURL(string s, Encoding e) { return UnityWebRequest.EscapeURL(s, e); }
        public static string UnEscapeURL(string s) { return UnityWebRequest.UnEscapeURL(s); }
        public static string UnEscapeURL(string s, Encoding e) { return UnityWebRequest.UnEscapeURL(s, e); }
    }
}
