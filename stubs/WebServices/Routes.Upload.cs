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

        var form = UploadForm(c);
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

    /// <summary>The parts of a multipart/form-data request: name -> (file name or "", content).</summary>
    private static Dictionary<string, Tuple<string, byte[]>> UploadForm(HttpListenerContext c)
    {
        var res = new Dictionary<string, Tuple<string, byte[]>>();
        string ct = c.Request.ContentType ?? "";
        int b = ct.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
        if (b < 0) return res;
        string boundary = "--" + ct.Substring(b + 9).Split(';')[0].Trim().Trim('"');

        // Latin-1 maps bytes to chars one to one, so the parts can be cut as text and given back as bytes.
        var latin1 = Encoding.GetEncoding(28591);
        var mem = new MemoryStream();
        c.Request.InputStream.CopyTo(mem);
        string all = latin1.GetString(mem.ToArray());

        foreach (string part in all.Split(new[] { boundary }, StringSplitOptions.None))
        {
            int headEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            if (headEnd < 0) continue;
            string head = part.Substring(0, headEnd);
            string content = part.Substring(headEnd + 4);
            if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
            string name = UploadFormParam(head, "name"), fileName = UploadFormParam(head, "filename") ?? "";
            if (name != null) res[name] = Tuple.Create(fileName, latin1.GetBytes(content));
        }
        return res;
    }

    private static string UploadFormParam(string head, string param)
    {
        var m = System.Text.RegularExpressions.Regex.Match(head, "[;\\s]" + param + "=(\"([^\"]*)\"|([^;\\r\\n]*))", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        return m.Success ? (m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value.Trim()) : null;
    }
}
