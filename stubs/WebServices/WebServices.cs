// Small working replacement for the outside web services the code calls (fab pricing and order
// scripts, the vendor's upload service, the CRM contact API, the IP-information service). It
// listens on 127.0.0.1 at the port given and answers each request from what it receives. The
// first path segment picks the route: a static method Route_<segment> of a partial piece of this
// class, taking the request context and writing the answer.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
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

    /// <summary>
    /// The fields of a url-encoded form. Parsed here rather than with System.Web's HttpUtility: under
    /// Mono that swaps in System.Web's configuration and empties the appSettings of the process the
    /// stand-in runs in (the tests).
    /// </summary>
    internal static NameValueCollection ReadForm(HttpListenerContext context)
    {
        var fields = new NameValueCollection();
        foreach (var pair in ReadBody(context).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
        {
            var kv = pair.Split(new[] { '=' }, 2);
            fields.Add(WebUtility.UrlDecode(kv[0]), kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "");
        }
        return fields;
    }

    /// <summary>The parts of a multipart/form-data request: name -> (file name or "", content).</summary>
    internal static Dictionary<string, Tuple<string, byte[]>> ReadMultipart(HttpListenerContext c)
    {
        var res = new Dictionary<string, Tuple<string, byte[]>>();
        var m = Regex.Match(c.Request.ContentType ?? "", "boundary=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
        if (!m.Success) return res;
        // Latin-1 maps bytes to chars one to one, so parts are cut as text and given back as bytes.
        var latin1 = Encoding.GetEncoding(28591);
        var mem = new MemoryStream();
        c.Request.InputStream.CopyTo(mem);
        foreach (string part in latin1.GetString(mem.ToArray()).Split(new[] { "--" + m.Groups[1].Value }, StringSplitOptions.None))
        {
            int headEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            if (headEnd < 0) continue;
            string head = part.Substring(0, headEnd), content = part.Substring(headEnd + 4);
            if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
            var name = Regex.Match(head, "[;\\s]name=\"?([^\";\\r\\n]*)\"?", RegexOptions.IgnoreCase);
            var file = Regex.Match(head, "[;\\s]filename=\"?([^\";\\r\\n]*)\"?", RegexOptions.IgnoreCase);
            if (name.Success) res[name.Groups[1].Value.Trim()] = Tuple.Create(file.Success ? file.Groups[1].Value.Trim() : "", latin1.GetBytes(content));
        }
        return res;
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
