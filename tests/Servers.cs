/*
 * Starts local servers for the network tests on ports chosen by binding a listener to port 0.
 * FtpServer launches an external Python process and blocks until its port accepts TCP connections;
 * Dispose kills the process. HttpServer serves from an HttpListener on a background thread,
 * answering from dictionaries that the tests fill. It counts GETs per name so tests can tell
 * whether a request reached it.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace NSClass.Tests
{
    /// <summary>Local servers on 127.0.0.1 for the network tests, each on a free port.</summary>
    internal static class Servers
    {
        public static int FreePort()
        {
            // Port 0 lets the OS choose an unused port, which is read and then released so the
            // server can bind it.
            var Listener = new TcpListener(IPAddress.Loopback, 0);
            Listener.Start();
            var Port = ((IPEndPoint)Listener.LocalEndpoint).Port;
            Listener.Stop();
            return Port;
        }
    }

    /// <summary>The FTP stand-in stubs/ftpserver.py (pyftpdlib) serving a fresh folder to user "user".</summary>
    public sealed class FtpServer : IDisposable
    {
        public readonly string Root = Path.Combine(Application.StartupPath, "ftproot");
        public readonly string Address;
        private readonly Process Server;

        public FtpServer()
        {
            // Deleting the old root first means every run starts with just an empty up folder.
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
            Directory.CreateDirectory(Path.Combine(Root, "up"));
            var Port = Servers.FreePort();
            Address = "127.0.0.1:" + Port;
            // Paths are quoted so spaces survive, and the script receives the root, user name,
            // password and port as arguments.
            Server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "\"" + Path.Combine(Application.StartupPath, "ftpserver.py") + "\" \"" + Root + "\" user secret " + Port)
                { UseShellExecute = false, RedirectStandardError = true });
            // Standard error is redirected and drained by an empty handler so the child cannot
            // block on a full pipe.
            Server.ErrorDataReceived += (s, e) => { };
            Server.BeginErrorReadLine();
            // Up to 100 connection attempts 100 ms apart, about ten seconds, before the
            // constructor gives up.
            for (var Try = 0; Try < 100; Try++)
            {
                try { using (new TcpClient("127.0.0.1", Port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new Exception("FTP server did not start");
        }

        public void Dispose()
        {
            // HasExited guards Kill, which throws for a process that has already ended;
            // WaitForExit then waits for it to be gone.
            if (!Server.HasExited) Server.Kill();
            Server.WaitForExit();
        }
    }

    /// <summary>
    /// An HTTP server inside the test process: GET and HEAD of Files, with Content-Length (none for
    /// the names in Chunked), and 500 to a GET of the names in Failing; 404 otherwise.
    /// </summary>
    public sealed class HttpServer : IDisposable
    {
        public readonly ConcurrentDictionary<string, byte[]> Files = new ConcurrentDictionary<string, byte[]>();
        public readonly ConcurrentDictionary<string, bool> Chunked = new ConcurrentDictionary<string, bool>();
        public readonly ConcurrentDictionary<string, bool> Failing = new ConcurrentDictionary<string, bool>();
        public readonly ConcurrentDictionary<string, int> Gets = new ConcurrentDictionary<string, int>();
        public readonly string Prefix;
        private readonly HttpListener Listener = new HttpListener();

        public HttpServer()
        {
            // An HttpListener prefix must end with a slash.
            Prefix = "http://127.0.0.1:" + Servers.FreePort() + "/";
            Listener.Prefixes.Add(Prefix);
            Listener.Start();
            // A background thread, so it cannot keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (Listener.IsListening)
            {
                HttpListenerContext Context;
                // GetContext throws once Dispose closes the listener, and that ends the loop.
                try { Context = Listener.GetContext(); }
                catch { return; }
                // The key is the URL path without leading slashes, so /data.bin maps to data.bin.
                var Name = Context.Request.Url.AbsolutePath.TrimStart('/');
                var Response = Context.Response;
                if (Files.TryGetValue(Name, out var Body))
                {
                    // Chunked names send no Content-Length. Others declare the body length, on
                    // HEAD as well, though no body is written for HEAD.
                    if (Chunked.ContainsKey(Name)) Response.SendChunked = true;
                    else Response.ContentLength64 = Body.Length;
                    // Failing names answer a GET with 500 and no body.
                    if (Context.Request.HttpMethod == "GET" && Failing.ContainsKey(Name)) Response.StatusCode = 500;
                    else if (Context.Request.HttpMethod == "GET")
                    {
                        // Counted before the body is written; HEAD requests are never counted.
                        Gets.AddOrUpdate(Name, 1, (Key, Count) => Count + 1);
                        Response.OutputStream.Write(Body, 0, Body.Length);
                    }
                }
                else Response.StatusCode = 404;
                // Close completes the response before the loop waits for the next request.
                Response.Close();
            }
        }

        public Uri Url(string Name) => new Uri(Prefix + Name);

        public void Dispose() => Listener.Close();
    }
}
