using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests
{
    /// <summary>Starts the Kimo service stand-in on a free port of 127.0.0.1 and points Kimo's KimoService at it.</summary>
    static class KimoService
    {
        public static readonly string LogFile = Path.GetTempFileName();
        public static readonly string Url = "http://127.0.0.1:" + FreePort();

        static KimoService()
        {
            new global::KimoService.Server(Url + "/", LogFile).Start();
        }

        public static void Use()
        {
            Use(Url);
        }

        public static void Use(string url)
        {
            com.dalvarel.kimo.Properties.Settings.Default["KimoService"] = url;
        }

        public static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        /// <summary>A service that answers every request with the given status and body, after a delay.</summary>
        public static string Fake(int status, string body, int delayMs = 0)
        {
            string url = "http://127.0.0.1:" + FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add(url + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    Thread.Sleep(delayMs);
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.StatusCode = status;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return url;
        }
    }
}
