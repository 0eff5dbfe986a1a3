using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Serves the tests' pages on 127.0.0.1, each request answered by the test's handler.
/// </summary>
static class TestServer
{
    public static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>
    /// Returns the server's root URL.
    /// </summary>
    public static string Start(Action<HttpListenerContext> handle)
    {
        string url = "http://127.0.0.1:" + FreePort() + "/";
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                handle(context);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return url;
    }

    public static void Write(HttpListenerContext context, int status, string body)
    {
        context.Response.StatusCode = status;
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
    }

    /// <summary>
    /// A page with a title, an image that exists and a script that does not, at any other path.
    /// </summary>
    public static void Page(HttpListenerContext context)
    {
        switch (context.Request.Url.AbsolutePath)
        {
            case "/logo.png": Write(context, 200, "PNG"); break;
            case "/missing.js": Write(context, 404, "Not Found"); break;
            default: Write(context, 200, "<html><head><title>Test page</title></head><body><img src=\"logo.png\"><script src=\"missing.js\"></script></body></html>"); break;
        }
    }
}
