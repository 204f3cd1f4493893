// Stand-in for the native CAD program: the dialogs library's jobs. board-specs opens the new board
// specifications dialog with the callback the native program passes, which answers the dialog's
// requests (preview image, size limits, unit conversion, inner-layer nets) from the same data file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

internal static partial class Host
{
    // J20: board-specs <data.json>: NewBoardSpecsDialog.Do with the host's callback; prints jsonResult.
    static int Cmd_board_specs(string[] args)
    {
        string json = File.ReadAllText(args[0]);
        var host = new BoardSpecsCallback(json);
        string result = "";
        using (var dialog = new CYREDEX.NewBoardSpecsDialog())
            dialog.Do(json, ref result, new IntPtr(1), host.Answer);
        Console.WriteLine(result);
        return 0;
    }

    // set-browser <program>: makes <program> the default web browser (a machine setting the native
    // program relies on to open links, e.g. stubs/opener/browser.exe); see DefaultBrowser.
    static int Cmd_set_browser(string[] args)
    {
        DefaultBrowser.Register(args[0]);
        Console.WriteLine("default browser: " + Path.GetFullPath(args[0]));
        return 0;
    }
}

/// <summary>
/// The machine's default web browser as Windows records it and CYREDEX.WebUtils.gotoURL reads it:
/// HKCU\...\UrlAssociations\http(s)\UserChoice names a ProgID whose shell\open\command starts the
/// browser. Mono keeps this registry in its own files (HKCU under ~/.mono/registry, HKCR under
/// $MONO_REGISTRY_PATH, default /etc/mono/registry).
/// </summary>
public static class DefaultBrowser
{
    const string ProgId = "StandInBrowserURL";

    public static void Register(string program)
    {
        using (var command = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(ProgId + @"\shell\open\command"))
            command.SetValue("", "\"" + Path.GetFullPath(program) + "\" \"%1\"");
        foreach (string protocol in new[] { "http", "https" })
            using (var choice = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\" + protocol + @"\UserChoice"))
                choice.SetValue("ProgID", ProgId);
    }
}

/// <summary>
/// The native program's side of NewBoardSpecsDialog's callback. Requests (CallBackParams as JSON):
/// "image" -> {"HBITMAP": a plain bitmap in the chosen mask colour};
/// "small"/"large" (board size) and "small-clearance"/"large-clearance" -> {"result": 1 when the
/// value, in units_from, is below/above the native program's limit, else 0}; "convert" ->
/// {"Value": the value turned from units_from ("" = native units) into units_to, as text};
/// "" -> {"Value_native": the value in native units (0.01 mm)}; "change-inner-net" -> the native
/// program's inner-layer net assignment (here: recorded in Requests) and {"result": 1}.
/// Unit names are the data file's Unit_in and Unit_mm.
/// </summary>
public class BoardSpecsCallback
{
    // The native program's limits, in inches.
    public const double MinBoardSize_in = 0.25, MaxBoardSize_in = 24, MinClearance_in = 0.005, MaxClearance_in = 0.1;

    readonly JObject data;

    /// <summary>Every request received, in order (the cmd values).</summary>
    public readonly List<string> Requests = new List<string>();

    public BoardSpecsCallback(string jsonData)
    {
        data = JObject.Parse(jsonData);
    }

    double ToNative(double value, string units)
    {
        if (units == (string)data["Unit_in"]) return FGLOBAL.inch.to_native(value);
        if (units == (string)data["Unit_mm"]) return FGLOBAL.mm.to_native(value);
        return value;
    }

    double FromNative(double value, string units)
    {
        if (units == (string)data["Unit_in"]) return value / 2540;
        if (units == (string)data["Unit_mm"]) return value / 100;
        return value;
    }

    public string Answer(string request, IntPtr dialogCallBack)
    {
        JObject p = JObject.Parse(request);
        string cmd = (string)p["cmd"];
        double value = (double)p["Value"];
        string from = (string)p["units_from"], to = (string)p["units_to"];
        lock (Requests) Requests.Add(cmd);
        var answer = new Dictionary<string, object>();
        switch (cmd)
        {
            case "image":
                answer["HBITMAP"] = (long)Preview((uint)p["SolderMaskColor"]);
                break;
            case "small":
            case "large":
            case "small-clearance":
            case "large-clearance":
                double inches = ToNative(value, from) / 2540;
                bool clearance = cmd.EndsWith("-clearance");
                bool breach = cmd.StartsWith("small") ? inches < (clearance ? MinClearance_in : MinBoardSize_in) : inches > (clearance ? MaxClearance_in : MaxBoardSize_in);
                answer["result"] = breach ? 1 : 0;
                break;
            case "convert":
                double converted = FromNative(ToNative(value, from), to);
                answer["Value"] = converted.ToString(to == (string)data["Unit_mm"] ? "0.###" : "0.####", CultureInfo.InvariantCulture);
                break;
            case "":
                answer["Value_native"] = ToNative(value, from);
                break;
            case "change-inner-net":
                Console.Error.WriteLine("host: inner-layer net assignment of document " + p["Document"]);
                answer["result"] = 1;
                break;
            default:
                answer["error"] = "unknown request " + cmd;
                break;
        }
        return JsonConvert.SerializeObject(answer);
    }

    /// <summary>
    /// The native program renders a preview of the board; the stand-in hands back a plain bitmap in
    /// the chosen solder mask colour (the item's Name as a colour name, green when unknown).
    /// </summary>
    IntPtr Preview(uint maskColor)
    {
        Color mask = Color.Green;
        foreach (JToken item in data["SolderMaskColors"])
            if ((uint)item["Value"] == maskColor && Color.FromName(((string)item["Name"]).Split(' ')[0]) is Color c && c.IsKnownColor)
                mask = c;
        using (var bmp = new Bitmap(196, 199))
        {
            using (var g = Graphics.FromImage(bmp))
                g.Clear(mask);
            return bmp.GetHbitmap();
        }
    }
}
