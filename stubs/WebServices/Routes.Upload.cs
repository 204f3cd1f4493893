// Stand-in for the vendor's upload service (RALTEVIO.Ordering): /upload/?status=1 answers "!OK!";
// a multipart POST to /upload/ with the fields type, body, info and a file is kept in the store,
// <UploadStore>/<type>/<time>-<n>/ holding the file under its own name, body.txt and info.json,
// and answered "!OK! <type>/<time>-<n>". An unknown type, a missing or empty file or an info that
// is not JSON is refused (400).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public static partial class WebServices
{
    /// <summary>Where uploads are kept: store/uploads beside the program.</summary>
    public static string UploadStore = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "store", "uploads");

    private static readonly string[] UploadTypes = { "order", "techsupport", "feedback", "crashreport", "error" };
    private static int uploadCount;

    static void Route_upload(HttpListenerContext c)
    {
        if (c.Request.HttpMethod == "GET")
        {
            if (c.Request.QueryString["status"] != null) Reply(c, 200, "!OK!");
            else Reply(c, 400, "status probe or upload expected");
            return;
        }

        var form = ReadMultipart(c);
        string type = form.ContainsKey("type") ? Encoding.UTF8.GetString(form["type"].Item2) : "";
        if (Array.IndexOf(UploadTypes, type) < 0) { Reply(c, 400, "unknown upload type '" + type + "'"); return; }
        if (!form.ContainsKey("file") || form["file"].Item2.Length == 0) { Reply(c, 400, "no file"); return; }
        string info = form.ContainsKey("info") ? Encoding.UTF8.GetString(form["info"].Item2) : "";
        if (info.Trim() != "")
        {
            try { Newtonsoft.Json.Linq.JToken.Parse(info); }
            catch (Exception e) { Reply(c, 400, "info is not JSON: " + e.Message); return; }
        }

        string id = type + "/" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + Interlocked.Increment(ref uploadCount);
        string dir = Path.Combine(UploadStore, id);
        Directory.CreateDirectory(dir);
        File.WriteAllBytes(Path.Combine(dir, Path.GetFileName(form["file"].Item1)), form["file"].Item2);
        File.WriteAllBytes(Path.Combine(dir, "body.txt"), form.ContainsKey("body") ? form["body"].Item2 : new byte[0]);
        File.WriteAllText(Path.Combine(dir, "info.json"), info);
        Reply(c, 200, "!OK! " + id);
    }
}
