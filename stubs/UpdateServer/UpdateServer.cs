// Stand-in for the game's hot-update server (UpdateController's Host, http://localhost:12345), on
// 127.0.0.1 only. It answers from a folder of newer files laid out as under the game's
// persistentDataPath/resources (e.g. assetbundle/layout.ui/..., assetbundle/lua/main.lua.txt), with the
// folder's version.txt ("version:x" and "resVersion:y" lines) as the version it offers:
//   POST /need-to-update-files (form fields need-to-update-files = the game's "path:md5" lines, and
//   version-file): "0" when every file of the folder is among them, else the version lines and then the
//   "path:md5" of each file that is not;
//   GET /<path>: that file of the folder.
// dotnet run --project stubs/UpdateServer -- <folder> [seconds]: serves the folder for that long (600).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

public sealed class UpdateServer : IDisposable
{
    public const int Port = 12345;

    readonly string folder;
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, Port);

    public static void Main(string[] args)
    {
        int seconds = args.Length > 1 ? int.Parse(args[1]) : 600;
        using (Start(args[0]))
        {
            Console.WriteLine("serving " + Path.GetFullPath(args[0]) + " on http://localhost:" + Port + " for " + seconds + " s");
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
        }
    }

    public static UpdateServer Start(string folder)
    {
        var server = new UpdateServer(folder);
        server.listener.Start();
        new Thread(server.Accept) { IsBackground = true }.Start();
        return server;
    }

    UpdateServer(string folder)
    {
        this.folder = Path.GetFullPath(folder);
    }

    public void Dispose()
    {
        listener.Stop();
    }

    void Accept()
    {
        try
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }
        catch (SocketException) { }       // stopped
        catch (ObjectDisposedException) { }
    }

    void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                client.ReceiveTimeout = client.SendTimeout = 5000;
                NetworkStream stream = client.GetStream();
                string[] head = ReadHead(stream).Split("\r\n");
                string[] request = head[0].Split(' ');
                int length = 0;
                foreach (string line in head)
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        length = int.Parse(line.Substring(15).Trim());
                byte[] body = new byte[length];
                for (int read = 0; read < length; )
                    read += stream.Read(body, read, length - read);

                string path = Uri.UnescapeDataString(request[1].TrimStart('/'));
                string file = Path.GetFullPath(Path.Combine(folder, path));
                if (request[0] == "POST" && path == "need-to-update-files")
                    Reply(stream, "200 OK", Encoding.UTF8.GetBytes(Answer(Form(Encoding.UTF8.GetString(body)))));
                else if (request[0] == "GET" && file.StartsWith(folder + Path.DirectorySeparatorChar) && File.Exists(file))
                    Reply(stream, "200 OK", File.ReadAllBytes(file));
                else
                    Reply(stream, "404 Not Found", new byte[0]);
            }
            catch (IOException) { }
            catch (SocketException) { }
        }
    }

    // The version lines and the files the game does not have; "0" when it has them all.
    string Answer(Dictionary<string, string> form)
    {
        var have = new HashSet<string>(form.GetValueOrDefault("need-to-update-files", "").Split('\n'));
        var lines = new List<string>();
        foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
        {
            string path = Path.GetRelativePath(folder, file).Replace('\\', '/');
            string line = path + ":" + Md5(file);
            if (path != "version.txt" && !have.Contains(line))
                lines.Add(line);
        }
        if (lines.Count == 0)
            return "0";
        lines.Sort(StringComparer.Ordinal);
        string[] version = File.ReadAllText(Path.Combine(folder, "version.txt")).Trim().Split('\n');
        return version[0].Trim() + "\n" + version[1].Trim() + "\n" + string.Join("\n", lines);
    }

    static string Md5(string file)
    {
        using (FileStream s = File.OpenRead(file))
            return Convert.ToHexString(MD5.HashData(s)).ToLowerInvariant();
    }

    static Dictionary<string, string> Form(string body)
    {
        var form = new Dictionary<string, string>();
        foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] kv = pair.Split('=', 2);
            form[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
        }
        return form;
    }

    static string ReadHead(NetworkStream stream)
    {
        var head = new List<byte>();
        while (head.Count < 4 || head[head.Count - 4] != '\r' || head[head.Count - 3] != '\n' || head[head.Count - 2] != '\r' || head[head.Count - 1] != '\n')
        {
            int b = stream.ReadByte();
            if (b < 0)
                throw new IOException("connection closed");
            head.Add((byte)b);
        }
        return Encoding.ASCII.GetString(head.ToArray(), 0, head.Count - 4);
    }

    static void Reply(NetworkStream stream, string status, byte[] body)
    {
        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
        stream.Write(head, 0, head.Length);
        stream.Write(body, 0, body.Length);
    }
}
