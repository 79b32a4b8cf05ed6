// Stand-in for ChromiumFX's request side (namespace Chromium): requests, responses, resource handlers and their callback,
// plus the host's part: the IO thread running each request through the resource-handler lifecycle, downloads, and the
// CHROMIUMFX_STANDIN_PORT loopback listener that feeds real HTTP requests to the last created browser's handlers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Chromium.Event;
using Chromium.WebBrowser;

namespace Chromium
{
    public class CfxRequest
    {
        static long lastIdentifier;
        readonly string[][] headers;
        internal CfxRequest(string url, string method, CfxTransitionType transitionType, string[][] headers = null, byte[] body = null)
        {
            Url = url; Method = method; TransitionType = transitionType;
            this.headers = headers ?? new string[0][];
            if (body != null) PostData = new CfxPostData(new CfxPostDataElement(body));
            Identifier = (ulong)Interlocked.Increment(ref lastIdentifier);
        }
        public string Url { get; }
        public string Method { get; }
        public ulong Identifier { get; }
        public CfxTransitionType TransitionType { get; }
        public CfxPostData PostData { get; }
        /// <summary>Each entry is {name, value}.</summary>
        public string[][] GetHeaderMap() => (string[][])headers.Clone();
    }

    public class CfxPostData
    {
        internal CfxPostData(params CfxPostDataElement[] elements) { Elements = elements; }
        public int ElementCount => Elements.Length;
        public CfxPostDataElement[] Elements { get; }
    }

    public class CfxPostDataElement
    {
        readonly byte[] bytes;
        internal CfxPostDataElement(byte[] bytes) { this.bytes = bytes; }
        public int BytesCount => bytes.Length;
        public int GetBytes(int size, IntPtr bytes)
        {
            int n = Math.Min(size, this.bytes.Length);
            Marshal.Copy(this.bytes, 0, bytes, n);
            return n;
        }
    }

    public class CfxResponse
    {
        List<string[]> headerMap = new List<string[]>();
        internal CfxResponse() { }
        public int Status { get; set; } = 200;
        public string StatusText { get; set; } = "OK";
        public string MimeType { get; set; } = "";
        /// <summary>A copy: changes apply through SetHeaderMap.</summary>
        public List<string[]> GetHeaderMap() => new List<string[]>(headerMap);
        public void SetHeaderMap(List<string[]> headerMap) { this.headerMap = new List<string[]>(headerMap); }
    }

    public class CfxCallback
    {
        readonly RequestJob job;
        internal CfxCallback(RequestJob job) { this.job = job; }
        /// <summary>May be called from any thread; puts the waiting request back on the IO thread. Later calls are ignored.</summary>
        public void Continue() => job.Continue();
    }

    public class CfxResourceHandler
    {
        public bool CallbacksDisabled { get; set; }
        public event CfxProcessRequestEventHandler ProcessRequest;
        public event CfxGetResponseHeadersEventHandler GetResponseHeaders;
        public event CfxReadResponseEventHandler ReadResponse;
        internal void Raise(CfxProcessRequestEventArgs e) => ProcessRequest?.Invoke(this, e);
        internal void Raise(CfxGetResponseHeadersEventArgs e) => GetResponseHeaders?.Invoke(this, e);
        internal void Raise(CfxReadResponseEventArgs e) => ReadResponse?.Invoke(this, e);
    }

    /// <summary>The one thread that raises every request-level event, one at a time.</summary>
    static class IoThread
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread thread;
        static volatile bool stopped;
        internal static bool Stopped => stopped;

        internal static void Start()
        {
            lock (queue)
            {
                if (thread != null || stopped) return;
                thread = new Thread(Loop) { IsBackground = true, Name = "ChromiumFX stand-in IO" };
                thread.Start();
            }
        }

        internal static void Post(Action action)
        {
            if (stopped) return;
            Start();
            queue.Add(action);
        }

        internal static void Stop()
        {
            stopped = true;
            queue.Add(() => { });
        }

        static void Loop()
        {
            while (!stopped)
            {
                var action = queue.Take();
                if (stopped) break;
                try { action(); }
                catch (Exception ex) { Console.Error.WriteLine(ex); }
            }
        }
    }

    /// <summary>One request through the handler lifecycle: find the handler, ProcessRequest, wait for Continue,
    /// GetResponseHeaders, ReadResponse in chunks, OnResourceLoadComplete; then the result goes to <c>done</c>.</summary>
    sealed class RequestJob
    {
        internal enum Outcome { Unanswered, Answered, Cancelled }
        const int Chunk = 4096;
        readonly ChromiumWebBrowser browser;
        readonly Action<RequestJob> done;
        CfxResourceHandler handler;
        int callbackState; // 0 in ProcessRequest, 1 waiting, 2 continued or over

        internal readonly CfxRequest Request;
        internal Outcome Result = Outcome.Unanswered;
        internal int Status = 200;
        internal string StatusText = "OK", MimeType = "";
        internal List<string[]> Headers = new List<string[]>();
        internal byte[] Body = new byte[0];

        RequestJob(ChromiumWebBrowser browser, CfxRequest request, Action<RequestJob> done) { this.browser = browser; Request = request; this.done = done; }

        internal static void Run(ChromiumWebBrowser browser, CfxRequest request, Action<RequestJob> done)
        {
            var job = new RequestJob(browser, request, done);
            IoThread.Post(() => job.Step(job.Begin));
        }

        void Step(Func<bool> step)
        {
            bool finished;
            try { finished = step(); }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                lock (this) callbackState = 2;
                Result = Outcome.Cancelled;
                finished = true;
            }
            if (!finished) return;
            try { browser.RequestHandler.Raise(new CfxOnResourceLoadCompleteEventArgs(Request)); }
            catch (Exception ex) { Console.Error.WriteLine(ex); }
            done(this);
        }

        bool Begin()
        {
            var find = new CfxGetResourceHandlerEventArgs(Request);
            browser.RequestHandler.Raise(find);
            handler = find.ReturnValue;
            if (handler == null)
            {
                var resource = browser.FindWebResource(Request.Url);
                if (resource != null)
                {
                    Result = Outcome.Answered; MimeType = resource.MimeType; Body = resource.Data;
                    return true;
                }
                handler = CfxRuntime.CreateFromFactory(Request);
            }
            if (handler == null) return true;
            var process = new CfxProcessRequestEventArgs(Request, new CfxCallback(this));
            handler.Raise(process);
            lock (this)
            {
                if (!process.ReturnValue)
                {
                    callbackState = 2;
                    Result = Outcome.Cancelled;
                    return true;
                }
                if (callbackState == 0) { callbackState = 1; return false; }
            }
            return Respond();
        }

        internal void Continue()
        {
            lock (this)
            {
                if (callbackState == 2) return;
                bool waiting = callbackState == 1;
                callbackState = 2;
                if (!waiting) return;
            }
            IoThread.Post(() => Step(Respond));
        }

        bool Respond()
        {
            var response = new CfxResponse();
            var headers = new CfxGetResponseHeadersEventArgs(response);
            handler.Raise(headers);
            browser.RequestHandler.Raise(new CfxOnResourceResponseEventArgs(Request));
            Status = response.Status; StatusText = response.StatusText; MimeType = response.MimeType ?? "";
            Headers = response.GetHeaderMap();
            Result = Outcome.Answered;
            long length = headers.ResponseLength;
            if (length <= 0) return true;
            var body = new MemoryStream();
            IntPtr buffer = Marshal.AllocHGlobal(Chunk);
            try
            {
                var chunk = new byte[Chunk];
                while (body.Length < length)
                {
                    int want = (int)Math.Min(Chunk, length - body.Length);
                    var read = new CfxReadResponseEventArgs(buffer, want);
                    handler.Raise(read);
                    int n = Math.Max(0, Math.Min(read.BytesRead, want));
                    Marshal.Copy(buffer, chunk, 0, n);
                    body.Write(chunk, 0, n);
                    if (!read.ReturnValue || n == 0) break;
                }
            }
            finally { Marshal.FreeHGlobal(buffer); }
            Body = body.ToArray();
            return true;
        }
    }

    /// <summary>BrowserHost.StartDownload: the body is fetched through the pipeline, then saved where OnBeforeDownload's callback says.</summary>
    static class Download
    {
        static int lastId;

        internal static void Start(ChromiumWebBrowser browser, string url)
        {
            RequestJob.Run(browser, new CfxRequest(ChromiumWebBrowser.FixUrl(url), "GET", CfxTransitionType.Link), job =>
            {
                var item = new CfxDownloadItem { Id = (uint)Interlocked.Increment(ref lastId), TotalBytes = job.Body.Length };
                var callback = new CfxBeforeDownloadCallback(path => IoThread.Post(() => Save(browser, item, job.Body, path)));
                browser.DownloadHandler.Raise(new CfxOnBeforeDownloadEventArgs(item, SuggestedName(job.Request.Url), callback));
            });
        }

        static string SuggestedName(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) return url;
            string name = Uri.UnescapeDataString(uri.AbsolutePath.TrimEnd('/'));
            name = name.Substring(name.LastIndexOf('/') + 1);
            return name.Length > 0 ? name : uri.Host;
        }

        static void Save(ChromiumWebBrowser browser, CfxDownloadItem item, byte[] body, string path)
        {
            item.FullPath = path;
            var callback = new CfxDownloadItemCallback();
            browser.DownloadHandler.Raise(new CfxOnDownloadUpdatedEventArgs(item, callback));
            if (callback.Cancelled) return;
            try
            {
                File.WriteAllBytes(path, body);
                item.PercentComplete = 100;
                item.IsComplete = true;
            }
            catch (Exception) { item.IsValid = false; }
            browser.DownloadHandler.Raise(new CfxOnDownloadUpdatedEventArgs(item, callback));
        }
    }

    /// <summary>Listens on 127.0.0.1:$CHROMIUMFX_STANDIN_PORT and answers each HTTP request through the last created browser's
    /// RequestHandler.GetResourceHandler and the handler's lifecycle, as http://localhost/&lt;path&gt;.</summary>
    static class Loopback
    {
        static TcpListener listener;

        internal static void Start()
        {
            string port = Environment.GetEnvironmentVariable("CHROMIUMFX_STANDIN_PORT");
            if (string.IsNullOrEmpty(port) || listener != null) return;
            listener = new TcpListener(IPAddress.Loopback, int.Parse(port));
            listener.Start();
            var l = listener;
            new Thread(() => Accept(l)) { IsBackground = true, Name = "ChromiumFX stand-in loopback" }.Start();
        }

        internal static void Stop()
        {
            var l = listener;
            listener = null;
            try { l?.Stop(); } catch (Exception) { }
        }

        static void Accept(TcpListener l)
        {
            while (true)
            {
                TcpClient client;
                try { client = l.AcceptTcpClient(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try { using (client) Serve(client.GetStream()); }
                    catch (Exception ex) { Console.Error.WriteLine(ex); }
                });
            }
        }

        static string ReadLine(Stream s)
        {
            var line = new MemoryStream();
            int b;
            while ((b = s.ReadByte()) >= 0 && b != '\n') if (b != '\r') line.WriteByte((byte)b);
            if (b < 0 && line.Length == 0) return null;
            return Encoding.UTF8.GetString(line.ToArray());
        }

        static byte[] ReadExactly(Stream s, int count)
        {
            var data = new byte[count];
            for (int off = 0, n; off < count; off += n)
                if ((n = s.Read(data, off, count - off)) <= 0) throw new EndOfStreamException();
            return data;
        }

        static void Serve(NetworkStream stream)
        {
            string requestLine = ReadLine(stream);
            if (string.IsNullOrEmpty(requestLine)) return;
            string[] parts = requestLine.Split(' ');
            string method = parts[0], target = parts.Length > 1 ? parts[1] : "/";
            Uri absolute;
            if (!target.StartsWith("/") && Uri.TryCreate(target, UriKind.Absolute, out absolute)) target = absolute.PathAndQuery;
            var headers = new List<string[]>();
            for (string line; !string.IsNullOrEmpty(line = ReadLine(stream));)
            {
                int colon = line.IndexOf(':');
                if (colon > 0) headers.Add(new[] { line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim() });
            }
            string Header(string name) => headers.Find(h => string.Equals(h[0], name, StringComparison.OrdinalIgnoreCase))?[1];
            if (string.Equals(Header("Expect"), "100-continue", StringComparison.OrdinalIgnoreCase))
                Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
            byte[] body = null;
            if (string.Equals(Header("Transfer-Encoding"), "chunked", StringComparison.OrdinalIgnoreCase))
            {
                var all = new MemoryStream();
                for (int size; (size = Convert.ToInt32(ReadLine(stream).Split(';')[0].Trim(), 16)) > 0; ReadLine(stream))
                    all.Write(ReadExactly(stream, size), 0, size);
                while (!string.IsNullOrEmpty(ReadLine(stream))) { }
                body = all.ToArray();
            }
            else if (Header("Content-Length") != null && int.Parse(Header("Content-Length")) > 0)
                body = ReadExactly(stream, int.Parse(Header("Content-Length")));

            var browser = ChromiumWebBrowser.LastCreated;
            if (browser == null) { Answer(stream, 503, "Service Unavailable", new List<string[]>(), "", new byte[0]); return; }
            var request = new CfxRequest("http://localhost" + target, method, CfxTransitionType.Link, headers.ToArray(), body);
            RequestJob result = null;
            using (var finished = new ManualResetEventSlim())
            {
                RequestJob.Run(browser, request, job => { result = job; finished.Set(); });
                while (!finished.Wait(500)) if (IoThread.Stopped) return;
            }
            if (result.Result == RequestJob.Outcome.Answered)
                Answer(stream, result.Status, result.StatusText, result.Headers, result.MimeType, result.Body);
            else if (result.Result == RequestJob.Outcome.Cancelled)
                Answer(stream, 502, "Bad Gateway", new List<string[]>(), "", new byte[0]);
            else
                Answer(stream, 404, "Not Found", new List<string[]>(), "", new byte[0]);
        }

        static void Answer(Stream stream, int status, string reason, List<string[]> headers, string mimeType, byte[] body)
        {
            var head = new StringBuilder();
            head.Append("HTTP/1.1 ").Append(status).Append(' ').Append(string.IsNullOrEmpty(reason) ? "-" : reason).Append("\r\n");
            foreach (var h in headers)
            {
                if (h == null || h.Length < 2) continue;
                if (h[0].Equals("Content-Length", StringComparison.OrdinalIgnoreCase) || h[0].Equals("Connection", StringComparison.OrdinalIgnoreCase)) continue;
                if (!string.IsNullOrEmpty(mimeType) && h[0].Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
                head.Append(h[0]).Append(": ").Append(h[1]).Append("\r\n");
            }
            if (!string.IsNullOrEmpty(mimeType)) head.Append("Content-Type: ").Append(mimeType).Append("\r\n");
            head.Append("Content-Length: ").Append(body.Length).Append("\r\nConnection: close\r\n\r\n");
            Write(stream, head.ToString());
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }

        static void Write(Stream stream, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
