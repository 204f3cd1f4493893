/*
 * Checks fab quoting and ordering against a local HTTP service that each test restarts on port
 * 18091. Requests go either through Module1's native entry points, with ANSI buffers in and out,
 * or straight to the RALTEVIO client classes. Board and Input build every request as a board
 * description plus params whose price, alternative-price and order URLs point under that service
 * for the named fab. The service's FabQuotesServed counter shows how many quote requests reached
 * it. Its FabOrderStore directory holds one folder per order, so tests can check the uploaded
 * files and fields.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using CYREDEX;
using Newtonsoft.Json.Linq;
using Xunit;

// The web stand-in is one listener per process: these tests restart it on their own port, so they run alone.
[CollectionDefinition("web stand-in on 18091", DisableParallelization = true)]
public class WebStandIn18091 { }

/// <summary>J8-J11: fab quotes and orders, JLCPCB (PcbPricingClient) and DormeNex (LeadTimeDescriptionShortener).</summary>
[Collection("web stand-in on 18091")]
public unsafe class FabTests : IDisposable
{
    private const string Web = "http://127.0.0.1:18091/";
    /// <summary>
    /// Nothing listens on port 1, so a connection attempt fails there. Using it as the primary URL
    /// makes the client fall back to the alternative URL; using it for both ends in the client's
    /// error text.
    /// </summary>
    private const string Dead = "http://127.0.0.1:1/"; // nothing listens there

    /// <summary>
    /// Stop comes before Start so that a service left running by another test class, or by a test
    /// that failed, gives way to a fresh one on this port. FabQuotesServed and FabOrderStore are
    /// then read against this instance.
    /// </summary>
    public FabTests()
    {
        WebServices.Stop();
        WebServices.Start(18091);
    }

    public void Dispose() => WebServices.Stop();

    // A 100 x 80 mm two-layer FR4 board, 10 pieces; sizes in native units (0.01 mm).
    private static JObject Board(Action<JObject> change = null)
    {
        var b = JObject.Parse(@"{width:10000, length:8000, layers:2, quantity:10, material:0, thickness:1.6,
            projects_number:1, routing:0, panelX:1, panelY:1, min_trace_gap:15.24, min_hole:30.0,
            solder_mask_present:1, solder_mask_color:0, mask_color_title:'green', silk_present:1, silk_color:0,
            silk_color_title:'white', copper_weight:1.0, inner_copper_weight:0.5, finish:0,
            exposed_copper_area_percent:10, fingers:0}");
        // change edits the parsed default in place, so a test overrides only the fields it cares
        // about and keeps the rest of the 100 x 80 mm board.
        change?.Invoke(b);
        return b;
    }

    private static string Input(string fab, JObject board, string primary = Web, string alternative = Web, string gerbers = "")
    {
        // price 12.5 comes back as "price=12.50" in the stored order fields, and comments is the
        // text the DormeNex dialog replaces. The 1.3 mm board in the incompatibility test is not
        // among the values in PossibleThicknesses.
        var p = JObject.Parse(@"{MaxAttemptsToConnect:3, coor_version:1, force_use_cache:0, PossibleMinTraceGap:'3,4,5,6,8',
            PossibleMinHole:'0.2,0.25,0.3,0.4', PossibleThicknesses:'0.8,1.0,1.2,1.6,2.0', DecreaseLeadTime:'0',
            consolidation:1.0, jobid:'', ExtraDays:0.0, ExpeditedOption:1.0, ponumber:'PO-7', price:12.5,
            user_name:'user@example.com', user_pwd:'pw', comments:'first order', panelnotes:''}");
        p["apiURL"] = primary + fab + "/price";
        p["apiURLAlternative"] = alternative + fab + "/price-alt";
        p["apiURLOrder"] = Web + fab + "/order";
        p["gerbers"] = gerbers;
        return new JObject { ["board"] = board, ["params"] = p }.ToString();
    }

    /// <summary>
    /// Matches the signature of Module1's quote and order entry points, so either kind can be
    /// passed to Call.
    /// </summary>
    private delegate sbyte* Entry(sbyte* json);

    // The bridge entry point as the host calls it: an ANSI buffer in, an ANSI buffer back, freed with MFreeMem.
    private static JObject Call(Entry entry, string json)
    {
        // The request is copied into unmanaged ANSI memory, which the finally block frees even if
        // entry throws.
        IntPtr input = Marshal.StringToHGlobalAnsi(json);
        try
        {
            sbyte* r = entry((sbyte*)input);
            // The returned buffer is copied into a managed string before MFreeMem releases it, so
            // parsing never reads freed memory.
            string result = new string(r);
            Module1.MFreeMem(r);
            return JObject.Parse(result);
        }
        finally { Marshal.FreeHGlobal(input); }
    }

    /// <summary>
    /// Bypasses the native bridge: the client writes its JSON answer into the ref string.
    /// </summary>
    private static JObject Quote(RALTEVIO.PcbPricingClient c, string json) { string r = ""; c.QueryAndGetPricing(json, ref r); return JObject.Parse(r); }
    private static JObject Quote(RALTEVIO.LeadTimeDescriptionShortener c, string json) { string r = ""; c.QueryAndGetPricing(json, ref r); return JObject.Parse(r); }

    /// <summary>
    /// Lowest FabCost among the combos. Enumerable.Min throws on an empty Combos array, so an empty
    /// quote fails the test here instead of comparing zeros.
    /// </summary>
    private static double Cheapest(JObject result) => result["Combos"].Min(c => (double)c["FabCost"]);

    [Fact]
    public void QuotesFromBothFabsArePricedPerBoardAndRepeatsComeFromTheCache()
    {
        var small = Board();
        // Compared with small, the big board is wider, has four layers, 50 pieces, and different
        // solder mask and finish codes, so its cheapest combo must cost more.
        var big = Board(b => { b["width"] = 16000; b["layers"] = 4; b["quantity"] = 50; b["solder_mask_color"] = 3; b["finish"] = 2; });
        foreach (var (fab, entry) in new (string, Entry)[] { ("jlcpcb", Module1.MQueryJLCPCBForPrice), ("dormenex", Module1.MQueryDormeNexForPrice) })
        {
            var a = Call(entry, Input(fab, small));
            var b = Call(entry, Input(fab, big));
            // The Error and Incompat texts of both quotes are joined, so the single check fails if
            // any of the four holds text.
            Assert.Equal("", (string)a["Error"] + a["Incompat"] + b["Error"] + b["Incompat"]);
            Assert.True(Cheapest(b) > Cheapest(a), fab + ": the bigger 4-layer ENIG board costs more");
            // Every combo of the small board must have a lead time of at least one day, unless its
            // Type is Express.
            Assert.All(a["Combos"], c => Assert.True((double)c["FabLeadTime"] >= 1 || (string)c["Type"] == "Express"));

            // The counter is taken before repeating the identical request. The repeat must be
            // flagged as cached, must not reach the service, and must give the same combos text.
            int served = WebServices.FabQuotesServed;
            var again = Call(entry, Input(fab, small));
            Assert.True((bool)again["FromInternalCache"]);
            Assert.Equal(served, WebServices.FabQuotesServed);
            Assert.Equal(a["Combos"].ToString(), again["Combos"].ToString());
        }

        // The decoded combos of the small board: one per build time and shipper.
        var jlc = Quote(new RALTEVIO.PcbPricingClient(), Input("jlcpcb", small));
        // The combos come in this order, each Desc joining a build time with a shipper. The "2-3
        // d" rows have FabLeadTime 3, the "24 h" rows 1, and Quantity repeats the board's 10
        // pieces.
        Assert.Equal(new[] { "2-3 d DHL Express", "2-3 d Global Standard Direct Line", "24 h DHL Express", "24 h Global Standard Direct Line" },
            jlc["Combos"].Select(c => (string)c["Desc"]));
        Assert.Equal(new[] { 3.0, 3, 1, 1 }, jlc["Combos"].Select(c => (double)c["FabLeadTime"]));
        Assert.Equal(10, (int)jlc["Combos"][0]["Quantity"]);

        // DormeNex: "Urgent" rows are dropped, the fastest shipper of a 24-hour row gets an expedited twin at +$16.
        var dnx = Quote(new RALTEVIO.LeadTimeDescriptionShortener(), Input("dormenex", small));
        var descs = dnx["Combos"].Select(c => (string)c["Desc"]).ToList();
        // Ten rows remain after the Urgent rows are dropped, including the single Express twin.
        Assert.Equal(10, descs.Count);
        Assert.DoesNotContain(descs, d => d.Contains("Urgent"));
        var day = dnx["Combos"].First(c => (string)c["Desc"] == "24h DHL");
        var expd = dnx["Combos"].Single(c => (string)c["Type"] == "Express");
        // The Express combo must cost the first "24h DHL" combo plus 16, compared to two decimal
        // places.
        Assert.Equal((double)day["FabCost"] + 16, (double)expd["FabCost"], 2);
        Assert.True(dnx["Combos"].All(c => (bool)c["IsValid"] && (double)c["ShipTotal"] > 0));
    }

    [Fact]
    public void AMachineWithCommaDecimalsGetsTheSameQuotes()
    {
        // The request texts are built once under the current culture, so only the culture used
        // inside the clients differs between the two runs.
        string jlc = Input("jlcpcb", Board()), dnx = Input("dormenex", Board());
        var expected = new[] { Quote(new RALTEVIO.PcbPricingClient(), jlc), Quote(new RALTEVIO.LeadTimeDescriptionShortener(), dnx) };
        var culture = Thread.CurrentThread.CurrentCulture;
        // de-DE uses a comma as its decimal separator. Any culture-sensitive number parsing or
        // formatting in the clients would therefore change the combos.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var actual = new[] { Quote(new RALTEVIO.PcbPricingClient(), jlc), Quote(new RALTEVIO.LeadTimeDescriptionShortener(), dnx) };
            // NotEmpty stops the two runs from agreeing only because both came back empty. The
            // comparison is of serialized text, so any differing value fails.
            for (int i = 0; i < 2; i++)
            {
                Assert.NotEmpty(actual[i]["Combos"]);
                Assert.Equal(expected[i]["Combos"].ToString(), actual[i]["Combos"].ToString());
            }
        }
        finally { Thread.CurrentThread.CurrentCulture = culture; }
    }

    [Fact]
    public void OptionsTheFabCannotMakeAreReportedAsIncompatible()
    {
        // The fab refuses a four-layer aluminium board; the answer is cached like a price.
        var alu = Input("jlcpcb", Board(b => { b["material"] = 16; b["layers"] = 4; }));
        var client = new RALTEVIO.PcbPricingClient();
        // One request is counted for the first quote. The second quote with the same client must
        // come from the cache, leaving the total at served + 1.
        int served = WebServices.FabQuotesServed;
        var r = Quote(client, alu);
        Assert.Contains("Aluminum boards are made with 1 or 2 layers only", (string)r["Incompat"]);
        Assert.EndsWith("#incompatible", (string)r["Incompat"]);
        Assert.Empty(r["Combos"]);
        Assert.True((bool)Quote(client, alu)["FromInternalCache"]);
        Assert.Equal(served + 1, WebServices.FabQuotesServed);

        // Refused by the client before asking: a yellow silk screen and a thickness the fab has no material for.
        var yellow = Quote(new RALTEVIO.LeadTimeDescriptionShortener(), Input("dormenex", Board(b => { b["silk_color"] = 1; b["silk_color_title"] = "yellow"; })));
        Assert.Equal("@foruser: Yellow silk screen is not available. #incompatible", (string)yellow["Incompat"]);
        // The message shows the thickness with three decimals: 1.3 becomes "1.300 mm".
        var thick = Quote(new RALTEVIO.PcbPricingClient(), Input("jlcpcb", Board(b => b["thickness"] = 1.3)));
        Assert.Contains("board thickness 1.300 mm", (string)thick["Incompat"]);
        // The count is still served + 1, which proves that neither the yellow-silk quote nor the
        // 1.3 mm quote reached the service.
        Assert.Equal(served + 1, WebServices.FabQuotesServed);
    }

    [Fact]
    public void TheAlternativeServerIsUsedWhenThePrimaryDoesNotAnswer()
    {
        // The primary URL is dead and the alternative is live, so a quote without Error shows the
        // fallback worked.
        var viaAlternative = Quote(new RALTEVIO.PcbPricingClient(), Input("jlcpcb", Board(), primary: Dead));
        Assert.Equal("", (string)viaAlternative["Error"]);
        Assert.NotEmpty(viaAlternative["Combos"]);

        // With both URLs dead, the client gives its fixed maintenance message and no combos.
        var neither = Quote(new RALTEVIO.LeadTimeDescriptionShortener(), Input("dormenex", Board(), primary: Dead, alternative: Dead));
        Assert.Equal("The pricing server is undergoing maintenance.", (string)neither["Error"]);
        Assert.Empty(neither["Combos"]);
    }

    [Fact]
    public void OrdersUploadTheGerberFileAndDormeNexCanBeCancelled()
    {
        // A GUID in the name keeps each run's file, and its stored copy, distinct from earlier
        // runs.
        string gerbers = Path.Combine(Path.GetTempPath(), "r1-" + Guid.NewGuid().ToString("N") + ".gtl");
        File.WriteAllText(gerbers, "%FSLAX26Y26*%\n%MOMM*%\n%ADD10C,1.6*%\nD10*\nX1000000Y1000000D03*\nM02*\n");

        var jlc = Call(Module1.MPlaceJLCPCBOrder, Input("jlcpcb", Board(), gerbers: gerbers));
        // The DormeNex order shows a modal DormeNexOrder dialog while MPlaceDormeNexOrder blocks.
        // The script replaces Comments and clicks OK. The JLCPCB order is placed without a dialog.
        var dnx = DialogPlayer.Run(() => Call(Module1.MPlaceDormeNexOrder, Input("dormenex", Board(), gerbers: gerbers)),
            () => DialogPlayer.Shown<DormeNexOrder>() is Form f && (DialogPlayer.Get<TextBox>(f, "Comments").Text = "edited in the dialog") != null && DialogPlayer.Click(f, "buttonOK"));

        foreach (var (order, fab) in new[] { (jlc, "jlcpcb"), (dnx, "dormenex") })
        {
            Assert.True((bool)order["Success"], (string)order["Message"]);
            Assert.StartsWith(Web + fab + "/orders/", (string)order["Url"]);
            // The last segment of the order URL names the order's folder in FabOrderStore. The
            // folder holds the uploaded file under its own name and fields.txt, one name=value per
            // line.
            string dir = Path.Combine(WebServices.FabOrderStore, ((string)order["Url"]).Split('/').Last());
            Assert.Equal(File.ReadAllText(gerbers), File.ReadAllText(Path.Combine(dir, Path.GetFileName(gerbers))));
            var fields = File.ReadAllLines(Path.Combine(dir, "fields.txt"));
            Assert.Contains("async=1", fields); // sent once ("1,1" is refused)
            Assert.Contains("price=12.50", fields);
            if (fab == "dormenex") Assert.Contains("comments=edited in the dialog", fields);
            // The page at the order URL must list the uploaded file's name.
            Assert.Contains(Path.GetFileName(gerbers), new WebClient().DownloadString((string)order["Url"]));
        }

        // Folders are counted before the cancelled order, so any upload made despite Cancel shows
        // up as an extra folder.
        int orders = Directory.GetDirectories(WebServices.FabOrderStore).Length;
        var cancelled = DialogPlayer.Run(() => Call(Module1.MPlaceDormeNexOrder, Input("dormenex", Board(), gerbers: gerbers)),
            () => DialogPlayer.Shown<DormeNexOrder>() is Form f && DialogPlayer.Click(f, "buttonCancel"));
        Assert.False((bool)cancelled["Success"]);
        Assert.Equal("Order data upload has been cancelled.", (string)cancelled["Message"]);
        Assert.Equal(orders, Directory.GetDirectories(WebServices.FabOrderStore).Length);
    }
}
