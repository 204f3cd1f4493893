// Small working replacement for the outside web services the code calls (fab pricing and order
// scripts, the vendor's upload service, the CRM contact API, the IP-information service). It
// listens on 127.0.0.1 at the port given and answers each request from what it receives. The
// first path segment picks the route: a static method Route_<segment> of a partial piece of this
// class, taking the request context and writing the answer.
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;

public static partial class WebServices
{
    private static HttpListener listener;

    public static int Main(string[] args)
    {
        Start(args.Length > 0 ? int.Parse(args[0]) : 8765);
        Console.WriteLine("listening on http://127.0.0.1:" + (args.Length > 0 ? args[0] : "8765") + "/");
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    /// <summary>Starts serving in the background; a second call while serving does nothing.</summary>
    public static void Start(int port)
    {
        if (listener != null) return;
        listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() =>
        {
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch { break; }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }) { IsBackground = true }.Start();
    }

    public static void Stop()
    {
        var l = listener;
        listener = null;
        l?.Stop();
        l?.Close();
    }

    private static void Serve(HttpListenerContext context)
    {
        try
        {
            var segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            var route = typeof(WebServices).GetMethod("Route_" + segments[0].Replace('-', '_'), BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            if (route == null) Reply(context, 404, "no such service");
            else route.Invoke(null, new object[] { context });
        }
        catch (Exception e)
        {
            try { Reply(context, 500, (e.InnerException ?? e).Message); } catch { }
        }
    }

    internal static string ReadBody(HttpListenerContext context)
    {
        using (var reader = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding ?? Encoding.UTF8))
            return reader.ReadToEnd();
    }

    internal static void Reply(HttpListenerContext context, int status, string text, string contentType = "text/plain")
    {
        var bytes = Encoding.UTF8.GetBytes(text);
        context.Response.StatusCode = status;
        context.Response.ContentType = contentType + "; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }
}
