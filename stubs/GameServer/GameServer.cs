// Stand-in for the game's server: a small HTTP/1.1 server on 127.0.0.1, made the HTTP proxy, that records requests and answers the replies a caller set.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace StandIn
{
    public static class GameServer
    {
        public record Request(string Route, string Body);

        static TcpListener listener;
        static readonly List<Request> requests = new List<Request>();
        static readonly ConcurrentDictionary<string, Func<string, string>> replies = new ConcurrentDictionary<string, Func<string, string>>();

        public static int Port { get; private set; }

        // A copy of the requests received so far, oldest first.
        public static List<Request> Requests
        {
            get
            {
                lock (requests)
                {
                    return new List<Request>(requests);
                }
            }
        }

        public static void Start()
        {
            lock (requests)
            {
                if (listener != null)
                {
                    return;
                }
                listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            }
            System.Net.Http.HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + Port);
            new Thread(Accept) { IsBackground = true, Name = "GameServer" }.Start();
        }

        public static void Reply(string route, string json)
        {
            replies[route] = body => json;
        }

        public static void Reply(string route, Func<string, string> reply)
        {
            replies[route] = reply;
        }

        public static void Clear()
        {
            replies.Clear();
            lock (requests)
            {
                requests.Clear();
            }
        }

        static void Accept()
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Task.Run(() => Handle(client));
            }
        }

        static void Handle(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                // Reads the request line and headers, up to the blank line.
                List<byte> head = new List<byte>();
                while (head.Count < 4 || head[head.Count - 4] != '\r' || head[head.Count - 3] != '\n' || head[head.Count - 2] != '\r' || head[head.Count - 1] != '\n')
                {
                    int b = stream.ReadByte();
                    if (b < 0)
                    {
                        return;
                    }
                    head.Add((byte)b);
                }
                string[] lines = Encoding.UTF8.GetString(head.ToArray()).Split("\r\n");
                int length = 0;
                foreach (string line in lines)
                {
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    {
                        length = int.Parse(line.Substring(15).Trim());
                    }
                }
                byte[] body = new byte[length];
                int read = 0;
                while (read < length)
                {
                    int n = stream.Read(body, read, length - read);
                    if (n <= 0)
                    {
                        return;
                    }
                    read += n;
                }

                // Through a proxy the target is the absolute URI; the route is its path without the leading '/'.
                string target = lines[0].Split(' ')[1];
                int scheme = target.IndexOf("://");
                if (scheme >= 0)
                {
                    int slash = target.IndexOf('/', scheme + 3);
                    target = slash < 0 ? "" : target.Substring(slash);
                }
                string route = target.Split('?')[0].TrimStart('/');
                string text = Encoding.UTF8.GetString(body);
                lock (requests)
                {
                    requests.Add(new Request(route, text));
                }

                Func<string, string> reply;
                string status = "200 OK\r\nContent-Type: application/json; charset=utf-8";
                string answer;
                if (replies.TryGetValue(route, out reply))
                {
                    answer = reply(text);
                }
                else
                {
                    status = "404 Not Found\r\nContent-Type: text/plain";
                    answer = "Not Found";
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                string header = "HTTP/1.1 " + status + "\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n";
                stream.Write(Encoding.ASCII.GetBytes(header));
                stream.Write(bytes);
            }
        }
    }
}
