// A stand-in for the internet time service that TimeSync asks: an HTTP server on 127.0.0.1 that
// answers every request with this machine's current time, in the form TimeSync.DoSync parses:
// {"api":"mtop.common.getTimestamp","v":"*","ret":["SUCCESS::接口调用成功"],"data":{"t":"<ms since 1970 UTC>"}}
// Usage: TimeServer [port]   (0 or none: a free port). Prints "http://127.0.0.1:<port>/" once
// listening, then serves until it is stopped.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

int port = args.Length > 0 ? int.Parse(args[0]) : 0;
TcpListener listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
Console.Out.Flush();

while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    ThreadPool.QueueUserWorkItem(_ => Answer(client));
}

static void Answer(TcpClient client)
{
    try
    {
        using (client)
        {
            NetworkStream stream = client.GetStream();
            // Skip the request line and headers up to the blank line.
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string line;
            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
            {
            }

            string body = "{\"api\":\"mtop.common.getTimestamp\",\"v\":\"*\",\"ret\":[\"SUCCESS::接口调用成功\"],\"data\":{\"t\":\""
                          + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "\"}}";
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            string head = "HTTP/1.1 200 OK\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: "
                          + bytes.Length + "\r\nConnection: close\r\n\r\n";
            stream.Write(Encoding.ASCII.GetBytes(head));
            stream.Write(bytes);
        }
    }
    catch (IOException)
    {
        // The client went away; nothing to answer.
    }
}
