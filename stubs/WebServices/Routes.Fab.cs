// Stand-in for the two board fabs' web scripts that RALTEVIO's pricing clients call (JLCPCB:
// PcbPricingClient, DormeNex: LeadTimeDescriptionShortener). Each fab has its own first segment,
// /jlcpcb/... and /dormenex/...:
//   <fab>/price (any script name starting with "price", so a second name can play the alternative
//     server): `?status=1` answers "!OK!"; a POSTed quote form (width, length in inches, layers,
//     quantity, material-type, material-thickness, colours, finish, copper weights ...; "?flex" for
//     flex boards) is priced here and answered {status, returnCode 0, apierror, stdout: {pcbPriceTable,
//     shipoptions, ...}} in the fab's own format, or returnCode 1 with a "#incompatible" text for a
//     board the fab cannot make (returnCode 2 for a missing field).
//   <fab>/order: the multipart order (board fields, ponumber, price, user, comments, gerbers file)
//     is kept in <FabOrderStore>/<jobid>/ (the gerber file under its own name, fields.txt without the
//     password and access code); with async=1 it answers {status: running, jobid}, the polls
//     (access_code, jobid) answer running once, then success with the message and the order url.
//   <fab>/orders/<jobid>: the order's page (its fields and the file received).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;

public static partial class WebServices
{
    /// <summary>Where the fab orders are kept: store/fab-orders beside the program.</summary>
    public static string FabOrderStore = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "store", "fab-orders");

    /// <summary>Quote requests the pricing scripts have answered (so a run can tell a cached quote).</summary>
    public static int FabQuotesServed;

    private static readonly ConcurrentDictionary<string, FabJob> fabJobs = new ConcurrentDictionary<string, FabJob>();
    private static int fabJobCount;
    private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    private class FabJob
    {
        public string Fab, Dir, Message;
        public DateTime Started = DateTime.Now;
        public int Polls;
    }

    private class FabIncompatible : Exception
    {
        public FabIncompatible(string m) : base(m) { }
    }

    static void Route_jlcpcb(HttpListenerContext c) => FabScript(c, "jlcpcb");
    static void Route_dormenex(HttpListenerContext c) => FabScript(c, "dormenex");

    private static void FabScript(HttpListenerContext c, string fab)
    {
        var seg = c.Request.Url.AbsolutePath.Trim('/').Split('/');
        string script = seg.Length > 1 ? seg[1] : "";
        if (c.Request.QueryString["status"] == "1") Reply(c, 200, "!OK!");
        else if (script.StartsWith("price") && c.Request.HttpMethod == "POST") FabPrice(c, fab);
        else if (script == "order" && c.Request.HttpMethod == "POST") FabOrder(c, fab);
        else if (script == "orders" && seg.Length > 2) FabOrderPage(c, seg[2]);
        else Reply(c, 404, "no such script");
    }

    // ---- pricing ----

    private static void FabPrice(HttpListenerContext c, string fab)
    {
        var form = ReadForm(c);
        bool flex = c.Request.Url.Query.Contains("flex");
        Interlocked.Increment(ref FabQuotesServed);
        JObject reply;
        try
        {
            reply = new JObject { ["status"] = "done", ["returnCode"] = 0, ["apierror"] = false, ["time_seconds"] = 0, ["stdout"] = FabQuote(fab, form, flex) };
        }
        catch (FabIncompatible e)
        {
            reply = new JObject { ["status"] = "done", ["returnCode"] = 1, ["apierror"] = false, ["stdout"] = "@foruser: " + e.Message + " #incompatible" };
        }
        catch (Exception e)
        {
            reply = new JObject { ["status"] = "error", ["returnCode"] = 2, ["apierror"] = true, ["stdout"] = e.Message };
        }
        Reply(c, 200, reply.ToString(Newtonsoft.Json.Formatting.None), "application/json");
    }

    private static string Field(NameValueCollection f, string name)
    {
        string v = f[name];
        if (string.IsNullOrWhiteSpace(v)) throw new Exception("Missing field: " + name);
        return v.Trim();
    }

    private static double Num(NameValueCollection f, string name)
    {
        if (!double.TryParse(Field(f, name), NumberStyles.Float, Inv, out double d)) throw new Exception("Not a number: " + name + "=" + f[name]);
        return d;
    }

    /// <summary>Prices the board for the fab: the price table (one row per build time) and the ship options.</summary>
    private static JObject FabQuote(string fab, NameValueCollection f, bool flex)
    {
        bool dormenex = fab == "dormenex";
        double w = Num(f, "width"), l = Num(f, "length");
        if (Field(f, "units") == "mm") { w /= 25.4; l /= 25.4; }
        int layers = (int)Num(f, "layers"), qty = (int)Num(f, "quantity"), projects = (int)Num(f, "projects-per-board");
        string material = Field(f, "material-type"), finish = Field(f, "surface-finish"), mask = Field(f, "solder-mask-color");
        double thick = Num(f, "material-thickness"), copper = Num(f, "copper-weight"), inner = Num(f, "inner-copper-weight");
        double trace = Num(f, "min-trace"), hole = Num(f, "min-hole-size"), consolidation = f["consolidation"] == null ? 1 : Math.Max(1, Num(f, "consolidation"));
        string routing = Field(f, "routing"), fingers = Field(f, "gold-fingers");
        int panel = (int)(Num(f, "panelX") * Num(f, "panelY"));

        // What the fab cannot make.
        double maxSide = dormenex ? 23.6 : 19.6, minSide = 0.2;
        if (w > maxSide || l > maxSide) throw new FabIncompatible($"Boards larger than {maxSide:0.0} in cannot be made ({w:0.###} x {l:0.###} in).");
        if (w < minSide || l < minSide) throw new FabIncompatible($"Boards smaller than {minSide:0.0} in cannot be made.");
        if (layers < 1 || layers > (dormenex ? 14 : 32) || (layers > 2 && layers % 2 == 1)) throw new FabIncompatible($"{layers} layers cannot be made.");
        bool alu = material.StartsWith("Aluminum"), rogers = material.StartsWith("RO");
        if ((flex || material == "18") && layers > 2) throw new FabIncompatible("Flex boards are made with 1 or 2 layers only.");
        if (alu && layers > 2) throw new FabIncompatible("Aluminum boards are made with 1 or 2 layers only.");
        if (alu && (finish.Contains("ENIG") || fingers != "None")) throw new FabIncompatible("Aluminum boards take HASL or OSP only.");
        if (copper > (dormenex ? 3 : 2)) throw new FabIncompatible($"Outer copper of {copper:0.#} oz cannot be made.");
        if (trace < (layers > 2 ? 3.5 : 4) || hole < 0.15) throw new FabIncompatible($"Trace/gap {trace:0.#} mil or hole {hole:0.##} mm is below the fab's limits.");
        if (qty < 1) throw new Exception("Quantity must be at least 1.");

        // Board area and price: setup plus a rate per square metre that grows with the layers and
        // the options.
        double areaM2 = w * l * qty * 0.00064516;
        double setup = layers <= 2 ? 2 : layers * (layers <= 4 ? 1.75 : 5);
        double rate = (layers <= 2 ? 35 : 22 * layers) * (dormenex ? 1.2 : 1.0);
        if (dormenex) setup += 5;
        if (flex || material == "18") { rate *= 2.5; setup += 20; }
        else if (alu) rate *= 1.3;
        else if (rogers) { rate *= 4; setup += 40; }
        if (Math.Abs(thick - 1.6) > 0.01) { setup += 2; rate *= thick > 2 ? 1.3 : 1.1; }
        if (mask != "0" && mask != "None") setup += dormenex ? 2 : 3;
        if (copper > 1) rate *= 1 + 0.4 * (copper - 1);
        if (layers > 2 && inner > 0.5) rate *= 1 + 0.2 * (inner - 0.5);
        if (finish == "ENIG") { setup += 15 + 10 * (int)Num(f, "FINISH-thickness") - 10; rate += 40; }
        else if (finish == "ROHS HASL") setup += 1.2;
        else if (finish == "Immersion") setup += 10;
        if (fingers != "None") setup += 10;
        if (trace < 5) setup += 8;
        if (hole < 0.3) setup += 5;
        if (projects > 1) setup += 5 * (projects - 1);
        if (routing != "Individual Boards") setup += 5 + 0.5 * panel;
        double basePrice = setup + rate * areaM2;

        // Build times: standard for the area, and faster ones at a surcharge for small orders.
        int days = areaM2 <= 1 ? 2 : areaM2 <= 5 ? 4 : 6;
        bool prototype = qty <= 10 && areaM2 <= 0.1;
        var builds = new List<(string time, double factor, int accumulation)>();
        if (dormenex)
        {
            builds.Add(($"{days + 3}-{days + 4} days", 1.0, 1));
            builds.Add(($"{days + 1}-{days + 2} days", 1.25, 1));
            if (areaM2 <= 1 && layers <= 4) { builds.Add(("24hour", 1.8, 0)); builds.Add(("Urgent", 2.5, 0)); }
        }
        else
        {
            builds.Add(($"{days}-{days + 1} days", 1.0, 1));
            if (areaM2 <= 1 && layers <= 2 && !alu && !rogers && !flex && material != "18") builds.Add(("24 hours", 1.5, 0));
        }

        var table = new JArray();
        foreach (var b in builds)
        {
            double total = Math.Round(basePrice * b.factor, 2);
            var row = new JObject { ["buildTime"] = b.time, ["prototype"] = prototype ? 1 : 0, ["accumulation_days"] = b.accumulation };
            if (dormenex)
            {
                // DormeNex sends money as "$x.xx" text and the quantity as text.
                row["total"] = Money(total);
                row["total_raw"] = Money(Math.Round(total * 0.7, 2));
                row["bank_fee"] = Money(Math.Round(total * 0.03, 2));
                row["customs_add_up"] = Money(total > 800 ? Math.Round(total * 0.1, 2) : 0);
                row["quantity"] = qty.ToString(Inv);
            }
            else
            {
                row["total"] = total;
                row["quantity"] = qty;
            }
            table.Add(row);
        }

        // Shipping by weight: FR4 about 1.9 kg per square metre and millimetre, plus packing.
        double kg = areaM2 * thick * 1.9 + 0.2;
        var ships = new JArray();
        var shippers = dormenex
            ? new[] { ("DHL", 20.0, 8.0, 3, 5, 1), ("FedEx IP", 17.0, 7.0, 4, 6, 0), ("Registered Air Mail", 6.0, 3.0, 12, 20, 0) }
            : new[] { ("DHL Express", 18.0, 7.0, 3, 5, 1), ("Global Standard Direct Line", 6.0, 3.5, 7, 10, 0) };
        int id = 1;
        foreach (var (name, fix, perKg, min, max, fastest) in shippers)
        {
            double ship = Math.Round(fix + perKg * kg, 2);
            ships.Add(new JObject
            {
                ["comboid"] = id++, ["shipper"] = name, ["fastest"] = fastest,
                ["shipTotal"] = ship, ["consolodation"] = consolidation, ["shipConsolodated"] = Math.Round(ship / consolidation, 2),
                ["shipDays"] = new JObject { ["min"] = min, ["max"] = max, ["use"] = (min + max) / 2 },
            });
        }

        var stdout = new JObject { ["pcbPriceTable"] = table, ["shipoptions"] = ships };
        if (dormenex) stdout["quantitySingleAdjusted"] = (qty * Math.Max(1, projects)).ToString(Inv);
        else stdout["Notes"] = $"{qty} pcs {w:0.###} x {l:0.###} in, {layers} layers, {areaM2:0.####} m2";
        return stdout;
    }

    private static string Money(double d) => "$" + d.ToString("0.00", Inv);

    // ---- orders ----

    private static void FabOrder(HttpListenerContext c, string fab)
    {
        var form = ReadMultipart(c);
        string Text(string k) => form.TryGetValue(k, out var v) ? Encoding.UTF8.GetString(v.Item2) : null;
        JObject reply;
        if (Text("jobid") is string jobid)
        {
            // A poll: the first answers running (with progress text after the info tag), the next success.
            if (!fabJobs.TryGetValue(jobid, out var job) || job.Fab != fab)
                reply = new JObject { ["status"] = "error", ["message"] = "Unknown job " + jobid };
            else if (job.Polls++ < 1)
            {
                reply = new JObject { ["status"] = "running", ["jobid"] = jobid, ["time_seconds"] = (int)(DateTime.Now - job.Started).TotalSeconds };
                Reply(c, 200, reply.ToString(Newtonsoft.Json.Formatting.None) + "#end_of_info" + "Uploading order " + jobid + " to the fab...", "application/json");
                return;
            }
            else
                reply = new JObject { ["status"] = "success", ["stdout"] = new JObject { ["message"] = job.Message, ["url"] = FabOrderUrl(c, fab, jobid) } };
            Reply(c, 200, reply.ToString(Newtonsoft.Json.Formatting.None), "application/json");
            return;
        }

        var fields = new NameValueCollection();
        foreach (var kv in form) if (kv.Value.Item1 == "") fields.Add(kv.Key, Encoding.UTF8.GetString(kv.Value.Item2));
        string error = null;
        if (string.IsNullOrEmpty(fields["access_code"]) || string.IsNullOrEmpty(fields["user_name"])) error = "Login failed: access code and user name are needed.";
        else if (fields["async"] != null && fields["async"] != "0" && fields["async"] != "1") error = "Invalid async value '" + fields["async"] + "'.";
        else if (!form.TryGetValue("gerbers", out var gerbers) || gerbers.Item2.Length == 0) error = "No gerber file uploaded.";
        else
        {
            try { FabQuote(fab, fields, fields["material-type"] == "18"); }
            catch (Exception e) { error = e.Message; }
        }
        if (error != null)
        {
            Reply(c, 200, new JObject { ["status"] = "error", ["message"] = error }.ToString(Newtonsoft.Json.Formatting.None), "application/json");
            return;
        }

        string id = (fab == "jlcpcb" ? "JLC" : "DNX") + DateTime.Now.ToString("yyyyMMddHHmmss") + "-" + Interlocked.Increment(ref fabJobCount);
        string dir = Path.Combine(FabOrderStore, id);
        Directory.CreateDirectory(dir);
        string file = Path.GetFileName(form["gerbers"].Item1);
        File.WriteAllBytes(Path.Combine(dir, file), form["gerbers"].Item2);
        File.WriteAllLines(Path.Combine(dir, "fields.txt"), fields.AllKeys.Where(k => k != "user_pwd" && k != "access_code").Select(k => k + "=" + fields[k]));
        var newJob = new FabJob
        {
            Fab = fab, Dir = dir,
            Message = $"Order {id} placed: {fields["quantity"]} pcs, {fields["layers"]} layers, {fields["width"]} x {fields["length"]} in, price ${fields["price"]}, PO {fields["ponumber"]}; gerber file {file} ({form["gerbers"].Item2.Length} bytes) received.",
        };
        fabJobs[id] = newJob;
        if (fields["async"] == "1")
            reply = new JObject { ["status"] = "running", ["jobid"] = id, ["time_seconds"] = 0 };
        else
            reply = new JObject { ["status"] = "success", ["stdout"] = new JObject { ["message"] = newJob.Message, ["url"] = FabOrderUrl(c, fab, id) } };
        Reply(c, 200, reply.ToString(Newtonsoft.Json.Formatting.None), "application/json");
    }

    private static string FabOrderUrl(HttpListenerContext c, string fab, string id) => "http://" + c.Request.Url.Authority + "/" + fab + "/orders/" + id;

    private static void FabOrderPage(HttpListenerContext c, string id)
    {
        string dir = Path.Combine(FabOrderStore, Path.GetFileName(id));
        if (!Directory.Exists(dir)) { Reply(c, 404, "no such order"); return; }
        var sb = new StringBuilder("Order " + id + "\n");
        foreach (var f in Directory.GetFiles(dir).Where(p => Path.GetFileName(p) != "fields.txt"))
            sb.Append("file: " + Path.GetFileName(f) + " (" + new FileInfo(f).Length + " bytes)\n");
        sb.Append(File.ReadAllText(Path.Combine(dir, "fields.txt")));
        Reply(c, 200, sb.ToString());
    }
}
