// Stand-in for the game's web server (sign-up, scores, leaderboards, server message, gift images):
// a small HTTP server on 127.0.0.1 that also answers proxy-style requests for any domain.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class GameServer
{
    private class User
    {
        public int Id;
        public string Name;
        public int Stars;
    }

    private readonly int port;
    private readonly string messageFile;
    private readonly List<User> users = new List<User>();
    private TcpListener listener;

    public GameServer(int port, string messageFile)
    {
        this.port = port;
        this.messageFile = messageFile;
    }

    public void Start()
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        listener.Start();
        var accept = new Thread(AcceptLoop) { IsBackground = true };
        accept.Start(listener);
    }

    public void Stop()
    {
        listener?.Stop();
        listener = null;
    }

    public static void Main(string[] args)
    {
        int port = 0;
        if (args.Length < 1 || !int.TryParse(args[0], out port))
        {
            Console.Error.WriteLine("usage: GameServer.exe PORT [message.json]");
            Environment.Exit(2);
        }
        var server = new GameServer(port, args.Length > 1 ? args[1] : null);
        server.Start();
        Console.WriteLine("listening on 127.0.0.1:" + port);
        Console.Out.Flush();
        System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
    }

    private void AcceptLoop(object state)
    {
        var own = (TcpListener)state;
        while (true)
        {
            TcpClient client;
            try
            {
                client = own.AcceptTcpClient();
            }
            catch (Exception)
            {
                return; // stopped
            }
            ThreadPool.QueueUserWorkItem(_ => Serve(client));
        }
    }

    private void Serve(TcpClient client)
    {
        try
        {
            using (client)
            {
                client.ReceiveTimeout = 10000;
                client.SendTimeout = 10000;
                NetworkStream stream = client.GetStream();
                string head = ReadHead(stream);
                if (head == null)
                    return;
                string[] lines = head.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
                string[] request = lines[0].Split(' ');
                int status;
                string type = "application/json; charset=utf-8", body;
                if (request.Length != 3)
                {
                    status = 400;
                    body = Error("bad request");
                }
                else
                {
                    DrainBody(stream, lines);
                    try
                    {
                        status = Answer(request[0], request[1], out body, ref type);
                    }
                    catch (Exception e)
                    {
                        status = 400;
                        body = Error(e.Message);
                    }
                }
                byte[] content = Encoding.UTF8.GetBytes(body);
                bool headOnly = request[0] == "HEAD";
                string header = "HTTP/1.1 " + status + " " + Reason(status) + "\r\n" +
                                "Content-Type: " + type + "\r\n" +
                                "Content-Length: " + content.Length + "\r\n" +
                                "Connection: close\r\n\r\n";
                byte[] headBytes = Encoding.ASCII.GetBytes(header);
                stream.Write(headBytes, 0, headBytes.Length);
                if (!headOnly)
                    stream.Write(content, 0, content.Length);
                stream.Flush();
                client.Client.Shutdown(SocketShutdown.Send);
            }
        }
        catch (Exception)
        {
            // a broken connection ends only that request
        }
    }

    // The request line and headers, up to the empty line; null when the connection ends first.
    private static string ReadHead(Stream stream)
    {
        var bytes = new List<byte>();
        while (bytes.Count < 65536)
        {
            int b = stream.ReadByte();
            if (b < 0)
                return null;
            bytes.Add((byte)b);
            int n = bytes.Count;
            if (b == '\n' && (n >= 2 && bytes[n - 2] == '\n' || n >= 4 && bytes[n - 2] == '\r' && bytes[n - 3] == '\n'))
                return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r', '\n');
        }
        return null;
    }

    private static void DrainBody(Stream stream, string[] lines)
    {
        foreach (string line in lines)
        {
            int colon = line.IndexOf(':');
            if (colon > 0 && line.Substring(0, colon).Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase)
                && long.TryParse(line.Substring(colon + 1).Trim(), out long length))
            {
                var buffer = new byte[4096];
                while (length > 0)
                {
                    int read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, length));
                    if (read <= 0)
                        return;
                    length -= read;
                }
            }
        }
    }

    private int Answer(string method, string target, out string body, ref string type)
    {
        // Proxy-style requests carry the absolute URI; the host is ignored.
        if (!target.StartsWith("/"))
        {
            int scheme = target.IndexOf("://", StringComparison.Ordinal);
            int slash = scheme < 0 ? -1 : target.IndexOf('/', scheme + 3);
            target = scheme < 0 ? "/" + target : slash < 0 ? "/" : target.Substring(slash);
        }
        int hash = target.IndexOf('#');
        if (hash >= 0)
            target = target.Substring(0, hash);
        int mark = target.IndexOf('?');
        string path = mark < 0 ? target : target.Substring(0, mark);
        var query = ParseQuery(mark < 0 ? "" : target.Substring(mark + 1));

        if (method != "GET" && method != "HEAD")
        {
            body = Error("only GET");
            return 405;
        }
        switch (path)
        {
            case "/signup":
                return SignUp(query, out body);
            case "/score":
                return Score(query, out body);
            case "/leaderboard":
                return Leaderboard(query, out body);
            case "/message":
                body = Message();
                return 200;
        }
        if (path.StartsWith("/image/"))
        {
            // Every /image/ path gets an empty body marked image/png in this stub, unlike the
            // game's server, which sends the gift image itself.
            type = "image/png";
            body = "";
            return 200;
        }
        body = Error("not found");
        return 404;
    }

    private int SignUp(Dictionary<string, string> query, out string body)
    {
        query.TryGetValue("name", out string name);
        if (string.IsNullOrWhiteSpace(name))
        {
            body = Error("empty name");
            return 400;
        }
        int id;
        lock (users)
        {
            id = users.Count + 1;
            users.Add(new User { Id = id, Name = name });
        }
        body = new JObject { ["userId"] = id }.ToString(Formatting.None);
        return 200;
    }

    private int Score(Dictionary<string, string> query, out string body)
    {
        if (!TryInt(query, "id", out int id) || !TryInt(query, "score", out int stars))
        {
            body = Error("id and score are needed");
            return 400;
        }
        lock (users)
        {
            User user = users.FirstOrDefault(u => u.Id == id);
            if (user == null)
            {
                body = Error("unknown id");
                return 404;
            }
            user.Stars = stars;
        }
        body = new JObject { ["ok"] = true }.ToString(Formatting.None);
        return 200;
    }

    private int Leaderboard(Dictionary<string, string> query, out string body)
    {
        TryInt(query, "id", out int id);
        int count = 10;
        if (query.ContainsKey("count") && (!TryInt(query, "count", out count) || count < 0))
        {
            body = Error("bad count");
            return 400;
        }
        List<User> ranked;
        lock (users)
            ranked = users.OrderByDescending(u => u.Stars).ThenBy(u => u.Id)
                .Select(u => new User { Id = u.Id, Name = u.Name, Stars = u.Stars }).ToList();
        var top = new JArray();
        var own = new JArray();
        for (int i = 0; i < ranked.Count; i++)
        {
            var row = new JObject { ["rank"] = i + 1, ["name"] = ranked[i].Name, ["score"] = ranked[i].Stars };
            if (i < count)
                top.Add(row);
            else if (ranked[i].Id == id)
                own.Add(row);
        }
        var board = new JObject { ["topusers"] = top, ["userposition"] = own };
        body = new JObject
        {
            ["leaderboard"] = board,
            ["mleaderboard"] = board.DeepClone(),
            ["wleaderboard"] = board.DeepClone(),
        }.ToString(Formatting.None);
        return 200;
    }

    private string Message()
    {
        try
        {
            if (messageFile != null && File.Exists(messageFile))
            {
                string text = File.ReadAllText(messageFile, Encoding.UTF8);
                if (!string.IsNullOrWhiteSpace(text))
                    return text;
            }
        }
        catch (IOException)
        {
            // being rewritten: no message this time
        }
        return "{}";
    }

    private static Dictionary<string, string> ParseQuery(string query)
    {
        var values = new Dictionary<string, string>();
        foreach (string pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = Decode(eq < 0 ? pair : pair.Substring(0, eq));
            values[key] = eq < 0 ? "" : Decode(pair.Substring(eq + 1));
        }
        return values;
    }

    private static string Decode(string value) => Uri.UnescapeDataString(value.Replace('+', ' '));

    private static bool TryInt(Dictionary<string, string> query, string key, out int value)
    {
        value = 0;
        return query.TryGetValue(key, out string text) && int.TryParse(text, out value);
    }

    private static string Error(string message) => new JObject { ["error"] = message }.ToString(Formatting.None);

    private static string Reason(int status)
    {
        switch (status)
        {
            case 200: return "OK";
            case 400: return "Bad Request";
            case 404: return "Not Found";
            case 405: return "Method Not Allowed";
            default: return "Error";
        }
    }
}
