/*
 * Tests the spreadsheet settings import and the price-change report through Module1 entry points
 * that take two ANSI strings and return a buffer that MFreeMem releases. Sheets are CSV files
 * under the test data folder: access.json names a spreadsheet id, and SheetVariant copies the
 * sample sheet to a new id with one text edit. Each failure case therefore reads a sheet that
 * differs by a single cell. A successful load writes an encoded settings file, which ReadBack
 * decodes through MGetSSOptionsFileContent into JSON for SSSettings.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RALTEVIO;
using Xunit;

/// <summary>J13 spreadsheet settings and J12 the price-change report, through Module1.</summary>
public unsafe class SheetsTests
{
    /// <summary>
    /// The data folder sits beside the test binaries.
    /// </summary>
    private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

    private delegate sbyte* Entry(sbyte* a, sbyte* b);

    private static string Call(Entry entry, string a, string b)
    {
        IntPtr pa = Marshal.StringToHGlobalAnsi(a), pb = Marshal.StringToHGlobalAnsi(b);
        try
        {
            // The result is copied into a managed string before MFreeMem releases the buffer.
            sbyte* res = entry((sbyte*)pa, (sbyte*)pb);
            string text = new string(res);
            Module1.MFreeMem(res);
            return text;
        }
        finally { Marshal.FreeHGlobal(pa); Marshal.FreeHGlobal(pb); }
    }

    private static string LoadFromSheet(string settingsFile, string access) => Call(Module1.MLoadSettingsFromGoogleSheet, settingsFile, access);

    private static bool ReadBack(string settingsFile, out string json)
    {
        IntPtr f = Marshal.StringToHGlobalAnsi(settingsFile);
        bool ok;
        // The success flag is written through a pointer to the local ok. On failure the returned
        // text starts with "***ERROR: ".
        sbyte* res = Module1.MGetSSOptionsFileContent((sbyte*)f, &ok);
        json = new string(res);
        Module1.MFreeMem(res);
        Marshal.FreeHGlobal(f);
        return ok;
    }

    /// <summary>The access options of the sample sheet, pointed at a copy of it changed by edit.</summary>
    private static string SheetVariant(string id, Func<string, string> edit)
    {
        // The copy goes beside the sample sheet under the given id. Reusing an id overwrites its
        // files.
        string from = Path.Combine(Data, "sheets", "pricing-settings"), to = Path.Combine(Data, "sheets", id);
        Directory.CreateDirectory(to);
        foreach (string csv in Directory.GetFiles(from))
            File.WriteAllText(Path.Combine(to, Path.GetFileName(csv)), edit(File.ReadAllText(csv)));
        var access = JObject.Parse(File.ReadAllText(Path.Combine(Data, "sheets", "access.json")));
        access["spreadsheet_id"] = id;
        return access.ToString();
    }

    [Fact]
    public void SheetGivesTheSettingsWrittenEncodedAndReadBack()
    {
        string file = Path.GetTempFileName();
        // An empty answer means success. The written file no longer shows the plain key "apiURL"
        // because it is stored encoded.
        Assert.Equal("", LoadFromSheet(file, File.ReadAllText(Path.Combine(Data, "sheets", "access.json"))));
        Assert.DoesNotContain("apiURL", File.ReadAllText(file));

        Assert.True(ReadBack(file, out string json));
        var s = JsonConvert.DeserializeObject<SSSettings>(json);
        // Serializing the decoded settings again must reproduce the JSON exactly, so its field
        // names and order match SSSettings.
        Assert.Equal(json, JsonConvert.SerializeObject(s));

        Assert.Equal("http://127.0.0.1:8765/dormenex/", s.Misc.apiURL);
        Assert.Equal("Welcome, makers: prices are updated daily.", s.Misc.GenericStartupMessage);
        Assert.True(s.Assembly.AssemblyAndPCBAreDoneBySameFab);
        Assert.Equal(2.5, s.Assembly.Markup);
        Assert.False(s.Assembly.ForceRFQ);
        Assert.Equal(30, s.Assembly.DormeNex.UserSuppliedPartsCountThreshould);
        Assert.Equal(1.5, s.Pcb.Fab1Consolidation);
        Assert.Equal(5, s.Pcb.PrototypeMaxQuantity);
        // SAVE10's row has one cell more than a promo code takes; the expired and the inactive code are dropped.
        Assert.Equal(new[] { "SAVE10", "BIGJOB" }, s.Pcb.Promocodes.Select(p => p.Promocode));
        Assert.Equal(50, s.Pcb.Promocodes[0].MaxDiscount);
        Assert.Equal(5, s.Pcb.Promocodes[1].MinJobQuantity);
    }

    [Fact]
    public void BadValueMissingParameterOrUpdatesOffLeaveTheFileUntouched()
    {
        string file = Path.GetTempFileName();
        // A marker text that every failed or disabled load must leave in place.
        File.WriteAllText(file, "previous settings");

        // The error names the regex the parameter is matched by, the cell range searched and the
        // spreadsheet id.
        Assert.Equal("Parameter '^Markup$' has value 'lots' which is not numeric but expected to be so. Cells range:Assembly!A1:C40, SS:r2-bad-value",
            LoadFromSheet(file, SheetVariant("r2-bad-value", t => t.Replace("Markup,2.5", "Markup,lots"))));
        Assert.Equal("Parameter '^Min\\s+IC\\s+Pitch\\s+mm\\s*.?$' not found. Cells range:Assembly!A1:C40, SS:r2-missing",
            LoadFromSheet(file, SheetVariant("r2-missing", t => t.Replace("Min IC Pitch mm,0.4", ""))));
        // With updates turned off in the sheet, the load reports no error but still writes
        // nothing.
        Assert.Equal("", LoadFromSheet(file, SheetVariant("r2-updates-off", t => t.Replace("Allow Update Data,1", "Allow Update Data,0"))));
        Assert.Equal("previous settings", File.ReadAllText(file));

        Assert.False(ReadBack(Path.Combine(Data, "no-such-settings.dat"), out string json));
        Assert.StartsWith("***ERROR: ", json);
    }

    [Fact]
    public void PriceReportNamesWhatChangedBetweenTwoPriceFiles()
    {
        string dir = Path.Combine(Data, "prices");
        // Takes a folder of price files and the current file. The report compares the current file
        // with each other file in the folder.
        string report = Call(Module1.MRunPriceChangeAnalyzer, dir, Path.Combine(dir, "current.json"));

        Assert.StartsWith("Current: current.json", report);
        Assert.Contains("january.json (5.1.0, PF:11):", report);
        Assert.Contains("Arduino shield: OK", report);
        Assert.Contains("Sensor board: ***Price mismatch:", report);
        Assert.Contains("UserTotal: 140.00, FabCost: 47.00 DormeNex", report);
        Assert.Contains("Power supply: ***Not found", report);
        // The price file with the "Old sample" entry must not appear in the report.
        Assert.DoesNotContain("Old sample", report);

        string empty = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "r2-no-prices")).FullName;
        // A folder with no other price files gives this fixed message ending in the folder's path.
        Assert.Equal("Nothing to compare with. No other prices found in " + empty,
            Call(Module1.MRunPriceChangeAnalyzer, empty, Path.Combine(dir, "current.json")));
    }
}
