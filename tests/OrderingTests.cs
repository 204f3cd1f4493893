/*
 * Calls Module1's upload entry points and its CRM contact call with ANSI strings, as the host
 * does, against a local HTTP service on port 18092. An upload is checked by finding the stored
 * copy of the file under UploadStore and reading body.txt and info.json beside it. A CRM contact
 * is read back from the JSON array in CrmStore. The constructor restarts the service and Dispose
 * stops it. Because the probe test stops the service halfway through, the collection disables
 * parallel runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;
using Xunit;

// The web stand-in is one listener per process: these tests stop and restart it, so they run alone.
[CollectionDefinition("web stand-in on 18092", DisableParallelization = true)]
public class WebStandIn18092 { }

/// <summary>J7 uploads to the vendor and J6 the CRM contact, through Module1 as the host calls them.</summary>
[Collection("web stand-in on 18092")]
public unsafe class OrderingTests : IDisposable
{
    public OrderingTests()
    {
        WebServices.Stop();
        WebServices.Start(18092);
    }

    public void Dispose() => WebServices.Stop();

    /// <summary>
    /// Arguments are the file path, the message body and a JSON info text. The result is whether
    /// the upload succeeded.
    /// </summary>
    private delegate bool Upload(sbyte* file, sbyte* body, sbyte* info);

    private static bool Send(Upload upload, string file, string body, string info)
    {
        // All three ANSI copies are freed in the finally block, whatever the upload returns or
        // throws.
        IntPtr f = Marshal.StringToHGlobalAnsi(file), b = Marshal.StringToHGlobalAnsi(body), i = Marshal.StringToHGlobalAnsi(info);
        try { return upload((sbyte*)f, (sbyte*)b, (sbyte*)i); }
        finally { Marshal.FreeHGlobal(f); Marshal.FreeHGlobal(b); Marshal.FreeHGlobal(i); }
    }

    private static string TempFile(string text)
    {
        // A GUID name makes the later search by file name find exactly one stored copy, which
        // Single requires.
        string path = Path.Combine(Path.GetTempPath(), "r2-" + Guid.NewGuid().ToString("N") + ".txt");
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void EachUploadKindReachesTheServiceWithItsFileBodyAndInfo()
    {
        var kinds = new (Upload call, string type)[]
        {
            (Module1.MPlaceOrder, "order"), (Module1.MSendTechSupport, "techsupport"), (Module1.MSendFeedback, "feedback"),
            (Module1.MSendCrashReport, "crashreport"), (Module1.MSendError, "error"),
        };
        foreach (var (call, type) in kinds)
        {
            string file = TempFile("content of the " + type + " file");
            // The body holds a comma and a CRLF, so it must arrive unchanged.
            Assert.True(Send(call, file, "Message for " + type + ",\r\nsecond line", "{\"kind\":\"" + type + "\",\"qty\":5}"));

            string stored = Directory.GetFiles(WebServices.UploadStore, Path.GetFileName(file), SearchOption.AllDirectories).Single();
            string dir = Path.GetDirectoryName(stored);
            // The stored file lies two directory levels below a folder named after the upload
            // kind.
            Assert.Equal(type, Path.GetFileName(Path.GetDirectoryName(dir)));
            Assert.Equal("content of the " + type + " file", File.ReadAllText(stored));
            Assert.Equal("Message for " + type + ",\r\nsecond line", File.ReadAllText(Path.Combine(dir, "body.txt")));
            Assert.Equal(type, (string)JObject.Parse(File.ReadAllText(Path.Combine(dir, "info.json")))["kind"]);
        }
    }

    [Fact]
    public void MissingFileOrRefusedUploadGivesFalseAndTheProbeFollowsTheService()
    {
        // Four refusals: a missing file, an empty path, info that is not JSON, and an empty file.
        Assert.False(Send(Module1.MPlaceOrder, Path.Combine(Path.GetTempPath(), "r2-no-such-file.zip"), "body", "{}"));
        Assert.False(Send(Module1.MSendCrashReport, "", "body", "{}"));
        Assert.False(Send(Module1.MSendError, TempFile("log"), "body", "not json"));
        Assert.False(Send(Module1.MSendFeedback, TempFile(""), "body", "{}"));

        // The connection probe answers true while the service runs and false once it is stopped.
        Assert.True(Module1.MTestUploadToWebConnection());
        WebServices.Stop();
        Assert.False(Module1.MTestUploadToWebConnection());
    }

    [Fact]
    public void CrmContactIsStoredAndSentAgainUpdatesTheSameContact()
    {
        // A unique email keeps contacts left in CrmStore by earlier runs from matching Stored.
        string email = "r2-" + Guid.NewGuid().ToString("N") + "@example.com";
        int Add(string company, int reason)
        {
            // The fields are passed in the order AddContactToCRM takes them, with the second
            // address line left empty.
            var a = new[] { email, "Ada", "Lovelace", company, "U.S.A.", "555-0100", "1 Main St", "", "Springfield", "IL", "62701" }
                .Select(s => Marshal.StringToHGlobalAnsi(s)).ToArray();
            try { return Module1.AddContactToCRM((sbyte*)a[0], (sbyte*)a[1], (sbyte*)a[2], (sbyte*)a[3], (sbyte*)a[4], (sbyte*)a[5], (sbyte*)a[6], (sbyte*)a[7], (sbyte*)a[8], (sbyte*)a[9], (sbyte*)a[10], reason); }
            finally { foreach (var p in a) Marshal.FreeHGlobal(p); }
        }
        JObject[] Stored() => JArray.Parse(File.ReadAllText(WebServices.CrmStore)).Children<JObject>().Where(o => (string)o["email"] == email).ToArray();

        Assert.Equal(1, Add("Engines Ltd", 1));
        var first = Stored().Single();
        Assert.Equal("Ada", (string)first["firstname"]);
        Assert.Equal("Springfield", (string)first["city"]);
        Assert.Equal("1", (string)first["reason"]);

        // The same email sent again must update the stored record: the id stays the same, and
        // Single would throw if a second record had been added.
        Add("Analytical Engines", 2);
        var second = Stored().Single();
        Assert.Equal((string)first["id"], (string)second["id"]);
        Assert.Equal("Analytical Engines", (string)second["company"]);
        Assert.Equal("2", (string)second["reason"]);
    }
}
