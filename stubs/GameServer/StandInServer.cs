// Stands in for the game's HTTP server and its asset-bundle host. A plain file server on
// 127.0.0.1: each request path is answered with the file of that path from the data folder,
// or with the file of that path plus ".json" (an API path such as api/StartupApi/Get answers
// with data/api/StartupApi/Get.json). GET and POST alike; 404 for anything else. It computes
// nothing of the game; an answer with a ".dto" file beside it is signed (ResponseSigner).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    public sealed class StandInServer : IDisposable
    {
        /// <summary>The port the settings asset (002_Assets/Resources/Configuration/ClientSettings.json) names.</summary>
        public const int DefaultPort = 52080;

        private readonly TcpListener _listener;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private volatile string _dataRoot;

        /// <param name="dataRoot">folder whose files answer the requests</param>
        /// <param name="port">0 takes a free port</param>
        public StandInServer(string dataRoot, int port = DefaultPort)
        {
            DataRoot = dataRoot;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Task.Run(AcceptLoop);
        }

        public int Port { get; }

        public string BaseUrl => "http://127.0.0.1:" + Port + "/";

        /// <summary>Folder answering the requests; may be switched between runs.</summary>
        public string DataRoot
        {
            get => _dataRoot;
            set => _dataRoot = Path.GetFullPath(value);
        }

        /// <summary>Raised on a worker thread for each request: method, path, status.</summary>
        public event Action<string, string, int> Requested;

        /// <summary>Raised on a worker thread for each request with a body: path, body as UTF-8 text.</summary>
        public event Action<string, string> Posted;

        /// <summary>This stand-in's own data folder (stubs/GameServer/data), found upwards from here.</summary>
        public static string DefaultDataRoot()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var candidate = Path.Combine(dir.FullName, "stubs", "GameServer", "data");
                    if (Directory.Exists(candidate)) return candidate;
                }
            throw new DirectoryNotFoundException("stubs/GameServer/data not found above " + Directory.GetCurrentDirectory());
        }

        /// <summary>The file answering a request path, or null.</summary>
        public string Resolve(string path)
        {
            var relative = Uri.UnescapeDataString(path.Split('?')[0]).TrimStart('/');
            if (relative.Length == 0) return null;
            var root = DataRoot;
            foreach (var candidate in new[] { relative, relative + ".json" })
            {
                var full = Path.GetFullPath(Path.Combine(root, candidate));
                if (full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) && File.Exists(full))
                    return full;
            }
            return null;
        }

        private async Task AcceptLoop()
        {
            while (!_stop.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(_stop.Token); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    var head = ReadHead(stream);
                    if (head == null) return;
                    var lines = head.Split("\r\n");
                    var requestLine = lines[0].Split(' ');
                    if (requestLine.Length < 2) return;
                    var method = requestLine[0];
                    var path = requestLine[1];
                    var length = 0;
                    foreach (var line in lines)
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            int.TryParse(line.Substring(15).Trim(), out length);
                    var posted = Read(stream, length);
                    if (posted.Length > 0) Posted?.Invoke(path, Encoding.UTF8.GetString(posted));

                    var file = method == "GET" || method == "POST" ? Resolve(path) : null;
                    var status = file == null ? 404 : 200;
                    var body = file == null ? Encoding.UTF8.GetBytes("not found") : File.ReadAllBytes(file);
                    var type = file == null ? "text/plain" : file.EndsWith(".json") ? "application/json; charset=utf-8" : "application/octet-stream";
                    var signature = file == null ? "" : ResponseSigner.Header(file, body, lines, Port, path);
                    var header = $"HTTP/1.1 {status} {(status == 200 ? "OK" : "Not Found")}\r\n" +
                                 $"Content-Type: {type}\r\nContent-Length: {body.Length}\r\n{signature}Connection: close\r\n\r\n";
                    Requested?.Invoke(method, path, status);
                    stream.Write(Encoding.ASCII.GetBytes(header));
                    stream.Write(body);
                }
                catch (IOException) { }
            }
        }

        private static string ReadHead(Stream stream)
        {
            var bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                bytes.Add((byte)b);
                var n = bytes.Count;
                if (n >= 4 && bytes[n - 4] == '\r' && bytes[n - 3] == '\n' && bytes[n - 2] == '\r' && bytes[n - 1] == '\n')
                    return Encoding.ASCII.GetString(bytes.ToArray(), 0, n - 4);
            }
            return null;
        }

        private static byte[] Read(Stream stream, int length)
        {
            var buffer = new byte[length];
            var done = 0;
            while (done < length)
            {
                var read = stream.Read(buffer, done, length - done);
                if (read <= 0) break;
                done += read;
            }
            return buffer.AsSpan(0, done).ToArray();
        }

        public void Dispose()
        {
            _stop.Cancel();
            _listener.Stop();
        }
    }
}
