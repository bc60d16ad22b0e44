using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

// The program's ports (5002-5004, 7070) and its working folder are one for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System_Controller.Tests
{
    // A temporary working folder with C:\XRTeleSpinCam\bora_info.txt under its Windows name, made the
    // current folder while a test runs; every address setting points at this machine.
    sealed class WorkFolder : IDisposable
    {
        public const string BoraInfo = @"C:\XRTeleSpinCam\bora_info.txt";
        public readonly string Path = Directory.CreateTempSubdirectory("system_controller").FullName;
        readonly string before = Directory.GetCurrentDirectory();

        static WorkFolder()
        {
            Environment.SetEnvironmentVariable("SYSTEM_CONTROLLER_SERVER_IP", "127.0.0.1");
            Environment.SetEnvironmentVariable("SYSTEM_CONTROLLER_REMOTE_SERVER_IP", "127.0.0.1");
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + HttpPeer.Port);
        }

        public WorkFolder(string access_setting)
        {
            Directory.SetCurrentDirectory(Path);
            File.WriteAllLines(BoraInfo, new[] { "pc_system_id PC0001", "client_ver_id 100 Demo", "mode_status_flag 1010101", "server_access " + access_setting });
        }

        public string[] Info => File.ReadAllLines(BoraInfo);

        public static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(100);
            Assert.True(condition());
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(before);
            Directory.Delete(Path, true);
        }
    }

    // The tests' own peers on loopback: each connection is served on its own task.
    abstract class Peer : IDisposable
    {
        readonly TcpListener listener;

        protected Peer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = await listener.AcceptTcpClientAsync(); } catch (Exception) { return; }
                    _ = Task.Run(() => { using (client) Serve(client); });
                }
            });
        }

        protected abstract void Serve(TcpClient client);

        public void Dispose() => listener.Stop();
    }

    // Stands for the system controller server (7070) or the kiosk client (5004): records each line and
    // answers it with reply(line); a null reply closes the connection.
    sealed class LinePeer : Peer
    {
        readonly Func<string, string> reply;
        public readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();
        public int Closed;

        public LinePeer(int port, Func<string, string> reply) : base(port) => this.reply = reply;

        protected override void Serve(TcpClient client)
        {
            var reader = new StreamReader(client.GetStream(), Encoding.UTF8);
            var writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
            try
            {
                string line, answer;
                while ((line = reader.ReadLine()) != null)
                {
                    Lines.Enqueue(line);
                    if ((answer = reply(line)) == null) break;
                    writer.WriteLine(answer);
                }
            }
            catch (IOException) { }
            Interlocked.Increment(ref Closed);
        }
    }

    // Stands for the web, reached through http_proxy: the public-address page, and the client package
    // for any other request.
    sealed class HttpPeer : Peer
    {
        public const int Port = 8071;
        public string PackagePath;

        public HttpPeer() : base(Port) { }

        protected override void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            string request = reader.ReadLine();
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            byte[] body = request.Contains("checkip.dyndns.org")
                ? Encoding.ASCII.GetBytes("<html><body>Current IP Address: " + ((IPEndPoint)client.Client.RemoteEndPoint).Address + "</body></html>")
                : File.ReadAllBytes(PackagePath);
            stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
            stream.Write(body);
        }
    }

    // This side of a line connection to one of the program's ports, retried while it isn't listening yet.
    sealed class LineClient : IDisposable
    {
        readonly TcpClient client;
        readonly StreamReader reader;
        readonly StreamWriter writer;

        public LineClient(int port)
        {
            for (int i = 0; client == null; i++)
            {
                try { client = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 20000 }; }
                catch (SocketException) when (i < 100) { Thread.Sleep(100); }
            }
            reader = new StreamReader(client.GetStream(), Encoding.UTF8);
            writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
        }

        public void Send(string line) => writer.WriteLine(line);

        public string Read() => reader.ReadLine();

        public void Dispose() => client.Dispose();
    }
}
