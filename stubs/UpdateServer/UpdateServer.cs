// Stand-in of the update, feed and upload servers named in the code (store, feeds, uploads), which
// cannot be reached here. A small HTTP proxy target on 127.0.0.1: runs set http_proxy to it, so a
// request arrives as "GET http://host/path". GET answers the file <root>/<host>/<path> (404 when
// missing); POST and PUT store the body there.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UpdateServer
{
  static class Program
  {
    static string s_root;

    /// <summary>UpdateServer.exe &lt;root folder&gt; &lt;port&gt;</summary>
    static void Main(string[] args)
    {
      s_root = Path.GetFullPath(args[0]);
      var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[1]));
      listener.Start();
      Console.WriteLine("UpdateServer serving {0} on 127.0.0.1:{1}", s_root, args[1]);
      while (true)
      {
        TcpClient client = listener.AcceptTcpClient();
        new Thread(() => Serve(client)) { IsBackground = true }.Start();
      }
    }

    static string ReadLine(Stream stream)
    {
      var sb = new StringBuilder();
      int c;
      while ((c = stream.ReadByte()) >= 0 && c != '\n')
        if (c != '\r') sb.Append((char)c);
      return sb.ToString();
    }

    static void Serve(TcpClient client)
    {
      using (client)
      using (NetworkStream stream = client.GetStream())
      {
        try
        {
          string[] request = ReadLine(stream).Split(' ');
          string host = null;
          long length = 0;
          for (string line = ReadLine(stream); line.Length > 0; line = ReadLine(stream))
          {
            int colon = line.IndexOf(':');
            string name = line.Substring(0, colon).Trim().ToLowerInvariant(), value = line.Substring(colon + 1).Trim();
            if (name == "host") host = value;
            if (name == "content-length") length = long.Parse(value);
          }
          Uri uri = request[1].StartsWith("/") ? new Uri("http://" + host + request[1]) : new Uri(request[1]);
          string path = Path.Combine(s_root, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
          if (!Path.GetFullPath(path).StartsWith(s_root))
          {
            Respond(stream, "403 Forbidden", new byte[0]);
            return;
          }
          byte[] body = new byte[length];
          for (int read = 0; read < length;)
            read += stream.Read(body, read, (int)length - read);

          Console.WriteLine("{0} {1}", request[0], uri);
          if (request[0] == "POST" || request[0] == "PUT")
          {
            // Written beside the target and moved into place: a reader sees the old file or the whole new one.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temporary = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
            File.WriteAllBytes(temporary, body);
            if (File.Exists(path))
              File.Replace(temporary, path, null);
            else
              File.Move(temporary, path);
            Respond(stream, "200 OK", new byte[0]);
          }
          else if (File.Exists(path))
            Respond(stream, "200 OK", request[0] == "HEAD" ? new byte[0] : File.ReadAllBytes(path));
          else
            Respond(stream, "404 Not Found", new byte[0]);
        }
        catch (Exception ex)
        {
          Console.WriteLine("UpdateServer: " + ex.Message);
        }
      }
    }

    static void Respond(Stream stream, string status, byte[] body)
    {
      byte[] head = Encoding.ASCII.GetBytes(string.Format(
        "HTTP/1.1 {0}\r\nContent-Length: {1}\r\nContent-Type: application/octet-stream\r\nConnection: close\r\n\r\n", status, body.Length));
      stream.Write(head, 0, head.Length);
      stream.Write(body, 0, body.Length);
    }
  }
}
