// Stand-in for UnityEngine.Networking.UnityWebRequest: a local path or file:// URL reads the file; http(s) goes to
// the address given through HttpClient. The request completes on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation() { }
    }

    public class DownloadHandler
    {
        internal byte[] m_Data = new byte[0];

        public byte[] data => m_Data;

        // UTF-8, without a byte order mark.
        public string text
        {
            get
            {
                byte[] b = m_Data;
                if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF)
                    return Encoding.UTF8.GetString(b, 3, b.Length - 3);
                return Encoding.UTF8.GetString(b);
            }
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequest : IDisposable
    {
        enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        static readonly HttpClient s_Http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        byte[] m_Body;
        string m_ContentType;
        UnityWebRequestAsyncOperation m_Operation;
        CancellationTokenSource m_Cancel;
        bool m_Disposed;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
            downloadHandler = new DownloadHandlerBuffer();
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }   // seconds, 0 = none
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        Result result = Result.InProgress;
        public bool isDone => m_Operation != null && m_Operation.isDone;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");

        // A form is sent as application/x-www-form-urlencoded, as Unity does.
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest r = new UnityWebRequest(uri, "POST");
            r.m_Body = formData?.data ?? new byte[0];
            r.m_ContentType = "application/x-www-form-urlencoded";
            return r;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; its state cannot be altered");
            if (m_Disposed) throw new ArgumentNullException("Cannot send a disposed UnityWebRequest");
            m_Operation = new UnityWebRequestAsyncOperation();
            Uri uri = ParseUrl(url);
            if (uri != null && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Task<(long, byte[], string, Result)> task = SendHttp(uri);
                m_Operation.Begin(() => task.IsCompleted, () => Finish(task.Result));
            }
            else
            {
                string path = uri != null && uri.IsFile ? uri.LocalPath : url;
                m_Operation.Begin(null, () => Finish(ReadFile(path)));
            }
            return m_Operation;
        }

        static Uri ParseUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            if (Path.IsPathRooted(url) && !url.Contains("://")) return new Uri(Path.GetFullPath(url));
            return Uri.TryCreate(url, UriKind.Absolute, out Uri u) ? u : null;
        }

        // A missing file is a connection error, as with file:// URLs in Unity on desktop.
        static (long, byte[], string, Result) ReadFile(string path)
        {
            try
            {
                return (200, File.ReadAllBytes(path), null, Result.Success);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return (0, new byte[0], "Cannot connect to destination host", Result.ConnectionError);
            }
        }

        async Task<(long, byte[], string, Result)> SendHttp(Uri uri)
        {
            m_Cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            try
            {
                using (HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), uri))
                {
                    if (m_Body != null)
                    {
                        msg.Content = new ByteArrayContent(m_Body);
                        msg.Content.Headers.TryAddWithoutValidation("Content-Type", m_ContentType);
                    }
                    using (HttpResponseMessage resp = await s_Http.SendAsync(msg, m_Cancel.Token).ConfigureAwait(false))
                    {
                        byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        long code = (long)resp.StatusCode;
                        if (code >= 400)
                            return (code, body, "HTTP/1.1 " + code + " " + resp.ReasonPhrase, Result.ProtocolError);
                        return (code, body, null, Result.Success);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                return (0, new byte[0], m_Disposed ? "Request aborted" : "Request timeout", Result.ConnectionError);
            }
            catch (HttpRequestException e)
            {
                return (0, new byte[0], e.InnerException is System.Net.Sockets.SocketException ? "Cannot connect to destination host" : e.Message, Result.ConnectionError);
            }
        }

        /// <summary>
        /// The status code in r.code is dropped here and never stored, so callers cannot read it
        /// back the way they would through responseCode on Unity's UnityWebRequest. Only the body,
        /// the error text and the result kind survive a finished request.
        /// </summary>
        void Finish((long code, byte[] data, string error, Result result) r)
        {
            if (downloadHandler != null) downloadHandler.m_Data = r.data ?? new byte[0];
            error = r.error;
            result = r.result;
        }

        public void Dispose()
        {
            m_Disposed = true;
            m_Cancel?.Cancel();
        }
    }
}
