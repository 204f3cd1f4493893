// Stand-in for the native CAD program: the bridge jobs. Each command passes its arguments to the
// Module1 entry point the way the native program does (ANSI buffers, pointers to POINTD and the
// wrapper), prints the result and frees returned buffers with MFreeMem or FreeWrapperString.
using System;
using System.IO;
using System.Runtime.InteropServices;
using NativeBridge;

internal static unsafe partial class Host
{
    /// <summary>An ANSI copy of s in native memory, as the native program passes strings.</summary>
    private static sbyte* Ansi(string s) => (sbyte*)Marshal.StringToHGlobalAnsi(s ?? "");

    private static void Free(params IntPtr[] buffers)
    {
        foreach (var b in buffers) Marshal.FreeHGlobal(b);
    }

    /// <summary>Reads a returned buffer, frees it with MFreeMem and prints it.</summary>
    private static int Print(sbyte* result)
    {
        Console.WriteLine(new string(result));
        Module1.MFreeMem(result);
        return 0;
    }

    private static string Arg(string[] args, int i) => i < args.Length ? args[i] : "";

    // ANSI buffers of all arguments, freed after the call.
    private static int WithArgs(string[] args, int count, Func<IntPtr[], int> call)
    {
        var buffers = new IntPtr[count];
        for (int i = 0; i < count; i++) buffers[i] = (IntPtr)Ansi(Arg(args, i));
        try { return call(buffers); }
        finally { Free(buffers); }
    }

    private static sbyte* S(IntPtr p) => (sbyte*)p;

    // J1: amperage <width_native> <copper_oz> <is_internal 0|1>
    static int Cmd_amperage(string[] args)
    {
        Console.WriteLine(Module1.MGetAmperage(double.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture),
            double.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture), int.Parse(args[2])).ToString(System.Globalization.CultureInfo.InvariantCulture));
        return 0;
    }

    // J2: incr <n>
    static int Cmd_incr(string[] args)
    {
        Console.WriteLine(Module1.MIncr(int.Parse(args[0])));
        return 0;
    }

    // J3: point <x> <y>: the point helpers on native POINTD memory, and a string freed through the wrapper.
    static int Cmd_point(string[] args)
    {
        var inv = System.Globalization.CultureInfo.InvariantCulture;
        POINTD* a = (POINTD*)Marshal.AllocHGlobal(16), b = (POINTD*)Marshal.AllocHGlobal(16), c = (POINTD*)Marshal.AllocHGlobal(16);
        CMWrapper* w = (CMWrapper*)Marshal.AllocHGlobal(4 + IntPtr.Size);
        try
        {
            string show(POINTD* p) => "(" + ((double*)p)[0].ToString(inv) + ", " + ((double*)p)[1].ToString(inv) + ")";
            Console.WriteLine("InitPoint: " + show(Module1.InitPoint(a)));
            Module1.SetPoint(a, double.Parse(args[0], inv), double.Parse(args[1], inv));
            Console.WriteLine("SetPoint: " + show(a));
            Console.WriteLine("InitPoint(copy): " + show(Module1.InitPoint(b, a)));
            Console.WriteLine("AssignPoint: " + show(Module1.AssignPoint(c, b)));
            Module1.ResetPoint(a);
            Console.WriteLine("ResetPoint: " + show(a));
            *(IntPtr*)((byte*)w + 4) = (IntPtr)c;
            Console.WriteLine("GetWrapperPointer: " + show((POINTD*)Module1.GetWrapperPointer(w)));
            Module1.FreeWrapperString(w, Ansi("freed through the wrapper"));
            return 0;
        }
        finally { Free((IntPtr)a, (IntPtr)b, (IntPtr)c, (IntPtr)w); }
    }

    // J4: clean-dir <dir> | write-file <file> <text> | read-file <file> | rtf2text <file.rtf> | escape-json <text>
    static int Cmd_clean_dir(string[] args) => WithArgs(args, 1, p => { Module1.MCleanDirectory(S(p[0])); Console.WriteLine("cleaned " + args[0]); return 0; });
    static int Cmd_write_file(string[] args) => WithArgs(args, 2, p => { Console.WriteLine(Module1.MWriteFile(S(p[0]), S(p[1]))); return 0; });
    static int Cmd_read_file(string[] args) => WithArgs(args, 1, p => Print(Module1.MReadFile(S(p[0]))));
    static int Cmd_rtf2text(string[] args) => WithArgs(new[] { File.ReadAllText(args[0]) }, 1, p => Print(Module1.MRTF2Text(S(p[0]))));
    static int Cmd_escape_json(string[] args) => WithArgs(args, 1, p => Print(Module1.MEscapeForJson(S(p[0]))));

    // J5: open-link <url> | user-info | http <url> [postData] [jsonParams]
    static int Cmd_open_link(string[] args) => WithArgs(args, 1, p => { Module1.MOpenLink(S(p[0])); Console.WriteLine("opened " + args[0]); return 0; });
    static int Cmd_user_info(string[] args) => Print(Module1.MGetUserInfoFromIP());
    static int Cmd_http(string[] args) => WithArgs(args, 3, p => Print(Module1.MhttpRequest(S(p[0]), S(p[1]), S(p[2]))));

    // J6: crm <email> <first> <last> <company> <country> <phone> <addr1> <addr2> <city> <state> <zip> <reason>
    static int Cmd_crm(string[] args) => WithArgs(args, 11, p =>
    {
        Console.WriteLine(Module1.AddContactToCRM(S(p[0]), S(p[1]), S(p[2]), S(p[3]), S(p[4]), S(p[5]), S(p[6]), S(p[7]), S(p[8]), S(p[9]), S(p[10]), int.Parse(Arg(args, 11) == "" ? "0" : args[11])));
        return 0;
    });

    // J7: place-order|tech-support|feedback|crash-report|send-error <file> <body> <infoJson>; test-upload
    static int Cmd_place_order(string[] args) => WithArgs(args, 3, p => Bool(Module1.MPlaceOrder(S(p[0]), S(p[1]), S(p[2]))));
    static int Cmd_tech_support(string[] args) => WithArgs(args, 3, p => Bool(Module1.MSendTechSupport(S(p[0]), S(p[1]), S(p[2]))));
    static int Cmd_feedback(string[] args) => WithArgs(args, 3, p => Bool(Module1.MSendFeedback(S(p[0]), S(p[1]), S(p[2]))));
    static int Cmd_crash_report(string[] args) => WithArgs(args, 3, p => Bool(Module1.MSendCrashReport(S(p[0]), S(p[1]), S(p[2]))));
    static int Cmd_send_error(string[] args) => WithArgs(args, 3, p => Bool(Module1.MSendError(S(p[0]), S(p[1]), S(p[2]))));
    static int Cmd_test_upload(string[] args) => Bool(Module1.MTestUploadToWebConnection());

    private static int Bool(bool ok)
    {
        Console.WriteLine(ok ? "true" : "false");
        return ok ? 0 : 1;
    }

    // J8-J11: jlcpcb-quote|jlcpcb-order|dormenex-quote|dormenex-order <input.json>
    static int Cmd_jlcpcb_quote(string[] args) => WithArgs(new[] { File.ReadAllText(args[0]) }, 1, p => Print(Module1.MQueryJLCPCBForPrice(S(p[0]))));
    static int Cmd_jlcpcb_order(string[] args) => WithArgs(new[] { File.ReadAllText(args[0]) }, 1, p => Print(Module1.MPlaceJLCPCBOrder(S(p[0]))));
    static int Cmd_dormenex_quote(string[] args) => WithArgs(new[] { File.ReadAllText(args[0]) }, 1, p => Print(Module1.MQueryDormeNexForPrice(S(p[0]))));
    static int Cmd_dormenex_order(string[] args) => WithArgs(new[] { File.ReadAllText(args[0]) }, 1, p => Print(Module1.MPlaceDormeNexOrder(S(p[0]))));

    // J12: price-changes <dir> <baseFile>
    static int Cmd_price_changes(string[] args) => WithArgs(args, 2, p => Print(Module1.MRunPriceChangeAnalyzer(S(p[0]), S(p[1]))));

    // J13: sheet-settings <settingsFile> <accessOptions>; sheet-options <settingsFile>
    static int Cmd_sheet_settings(string[] args) => WithArgs(args, 2, p => Print(Module1.MLoadSettingsFromGoogleSheet(S(p[0]), S(p[1]))));
    static int Cmd_sheet_options(string[] args) => WithArgs(args, 1, p =>
    {
        bool ok;
        var text = Module1.MGetSSOptionsFileContent(S(p[0]), &ok);
        Console.WriteLine(ok ? "success" : "failure");
        return Print(text);
    });

    // J14: eagle <inputDir> <outDir> <branch>
    static int Cmd_eagle(string[] args) => WithArgs(args, 3, p =>
    {
        Module1.ConvertEagle(null, S(p[0]), S(p[1]), S(p[2]), null);
        return 0;
    });

    // J15-J19: the bridge's small dialogs; each prints what its Do returns.
    static int Cmd_paste_with_nets(string[] args) { Console.WriteLine(Module1.MGetPasteWithNetsMode()); return 0; }
    static int Cmd_order_placed(string[] args) => WithArgs(args, 2, p => { Console.WriteLine(Module1.MOrderPlacedPopup(S(p[0]), S(p[1]))); return 0; });
    static int Cmd_tax_exempt(string[] args) { Module1.MConfirmTaxExempt(Arg(args, 0) == "--cert"); return 0; }
    static int Cmd_test_form(string[] args) => WithArgs(args, 2, p => { Console.WriteLine(Module1.MTestForm(S(p[0]), S(p[1]))); return 0; });
    static int Cmd_router_passes(string[] args) { Console.WriteLine(Module1.MGetNumOfExtraPassesForRouterDialog(int.Parse(args[0]))); return 0; }
}
