using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Loopback HTTP/1.1 server for the tests, on a TcpListener because Mono's HttpListener answers 411 to a POST
/// without Content-Length (the meeting service sends those). Each request is recorded and answered by Reply.
/// </summary>
public sealed class FakeServer : IDisposable
{
    public class Request
    {
        public string Method, Target, Body;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string Path { get { int q = Target.IndexOf('?'); return q < 0 ? Target : Target.Substring(0, q); } }
        public string Query { get { int q = Target.IndexOf('?'); return q < 0 ? "" : Target.Substring(q + 1); } }
        public string Form(string name) { return Field(Body, name); }
        public string QueryValue(string name) { return Field(Query, name); }
        static string Field(string data, string name)
        {
            foreach (string pair in (data ?? "").Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && Uri.UnescapeDataString(pair.Substring(0, eq)) == name)
                    return Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            return null;
        }
    }

    readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
    public readonly ConcurrentQueue<Request> Requests = new ConcurrentQueue<Request>();
    /// <summary>Returns status and JSON body for a request.</summary>
    public Func<Request, Tuple<int, string>> Reply = r => Tuple.Create(404, "");

    public FakeServer()
    {
        _listener.Start();
        Serve();
    }

    public string Url { get { return "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port + "/"; } }

    // Accepts asynchronously: no thread sits blocked in accept, which would keep Mono from unloading the test domain.
    void Serve()
    {
        _listener.BeginAcceptTcpClient(Accepted, null);
    }

    void Accepted(IAsyncResult result)
    {
        TcpClient client;
        try { client = _listener.EndAcceptTcpClient(result); } catch (Exception) { return; }
        Serve();
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            try { Handle(stream); } catch (IOException) { }
        }
    }

    void Handle(NetworkStream stream)
    {
        var request = new Request();
        string[] first = ReadLine(stream).Split(' ');
        request.Method = first[0];
        request.Target = first[1];
        string line;
        while ((line = ReadLine(stream)).Length > 0)
        {
            int colon = line.IndexOf(':');
            request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
        }
        string length;
        var body = new byte[request.Headers.TryGetValue("Content-Length", out length) ? int.Parse(length) : 0];
        for (int read = 0; read < body.Length;)
            read += stream.Read(body, read, body.Length - read);
        request.Body = Encoding.UTF8.GetString(body);
        Requests.Enqueue(request);

        Tuple<int, string> reply = Reply(request);
        byte[] content = Encoding.UTF8.GetBytes(reply.Item2);
        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + reply.Item1 + " X\r\nContent-Type: application/json\r\nContent-Length: "
            + content.Length + "\r\nConnection: close\r\n\r\n");
        stream.Write(head, 0, head.Length);
        stream.Write(content, 0, content.Length);
    }

    static string ReadLine(Stream stream)
    {
        var sb = new StringBuilder();
        int b;
        while ((b = stream.ReadByte()) >= 0 && b != '\n')
            if (b != '\r') sb.Append((char)b);
        return sb.ToString();
    }

    public Request[] Take()
    {
        var list = new List<Request>();
        Request r;
        while (Requests.TryDequeue(out r)) list.Add(r);
        return list.ToArray();
    }

    public void Dispose() { if (this != _shared) _listener.Stop(); }

    static FakeServer _shared;

    /// <summary>
    /// One server for the whole test run, with the given App.config settings pointed at it. Each call clears the
    /// recorded requests.
    /// </summary>
    public static FakeServer Shared(params string[] keyAndPaths)
    {
        if (_shared == null)
        {
            _shared = new FakeServer();
        }
        _shared.Configure(keyAndPaths);
        _shared.Take();
        return _shared;
    }

    void Configure(params string[] keyAndPaths)
    {
        // Mono builds a fresh read-only copy of appSettings on each read, from the loaded section.
        const System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance;
        object system = typeof(ConfigurationManager).GetProperty("ConfigurationSystem", hidden).GetValue(null);
        var section = ((Configuration)system.GetType().GetProperty("Configuration", hidden).GetValue(system)).AppSettings;
        for (int i = 0; i < keyAndPaths.Length; i += 2)
            section.Settings[keyAndPaths[i]].Value = Url + keyAndPaths[i + 1];
    }
}
