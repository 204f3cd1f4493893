/*
 * Bridges native callers to managed RALTEVIO objects. Each entry point first calls its class's
 * Init, which creates one shared static instance on first use. It then converts the
 * null-terminated byte-string arguments to managed strings and forwards the call. MOrdering
 * returns a one-byte boolean, while MJLCPCB and MPCBWay return a newly allocated ANSI string that
 * the native caller must free.
 */
using System;
using System.Runtime.InteropServices;

internal class MOrdering
{
    /// <summary>
    /// Stays null until the first Init, and every later call reuses the same object.
    /// </summary>
    public static RALTEVIO.Ordering ordmgr = null;

    public static void Init()
    {
        if(ordmgr == null)
        { 
            ordmgr = new RALTEVIO.Ordering();
        }
    }

    /// <summary>
    /// Marshals the result as a single byte (0 or 1) instead of the default four-byte Win32 BOOL,
    /// so the native side must declare a one-byte return type.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe Boolean PlaceOrder(SByte* szOrderFileName, SByte* szBody, SByte* szOrderInfoJson)
    {
        String infoJson;
        String fileName;
        String body;
        Init();
        // The sbyte* constructor reads bytes up to the first zero and decodes them with the system
        // default ANSI code page.
        fileName = new String(szOrderFileName);
        body = new String(szBody);
        infoJson = new String(szOrderInfoJson);
        return ordmgr.PlaceOrder(fileName, body, infoJson);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe Boolean SendTechSupport(SByte* szOrderFileName, SByte* szBody, SByte* szOrderInfoJson)
    {
        String infoJson;
        String fileName;
        String body;
        Init();
        fileName = new String(szOrderFileName);
        body = new String(szBody);
        infoJson = new String(szOrderInfoJson);
        return ordmgr.SendTechSupport(fileName, body, infoJson);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe Boolean SendFeedback(SByte* szOrderFileName, SByte* szBody, SByte* szOrderInfoJson)
    {
        String infoJson;
        String fileName;
        String body;
        Init();
        fileName = new String(szOrderFileName);
        body = new String(szBody);
        infoJson = new String(szOrderInfoJson);
        return ordmgr.SendFeedback(fileName, body, infoJson);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe Boolean SendCrashReport(SByte* szOrderFileName, SByte* szBody, SByte* szOrderInfoJson)
    {
        String infoJson;
        String fileName;
        String body;
        Init();
        fileName = new String(szOrderFileName);
        body = new String(szBody);
        infoJson = new String(szOrderInfoJson);
        return ordmgr.SendCrashReport(fileName, body, infoJson);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe Boolean SendError(SByte* szFileName, SByte* szBody, SByte* szInfoJson)
    {
        String infoJson;
        String fileName;
        String body;
        Init();
        fileName = new String(szFileName);
        body = new String(szBody);
        infoJson = new String(szInfoJson);
        return ordmgr.SendError(fileName, body, infoJson);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static Boolean TestConnection()
    {
        // This method takes no strings, so it only needs the shared instance before querying it.
        Init();
        return ordmgr.TestConnection();
    }
}
internal class MJLCPCB
{
    public static RALTEVIO.PcbPricingClient jlcpcb = null;

    public static void Init()
    {
        if(jlcpcb == null)
        { 
            jlcpcb = new RALTEVIO.PcbPricingClient();
        }
    }

    public static unsafe SByte* QueryJLCPCBForPrice(SByte* szInputJson)
    {
        String result;
        Init();
        // Starts empty, so if the callee leaves the ref argument unchanged, the caller receives an
        // empty string rather than garbage.
        result = "";
        jlcpcb.QueryAndGetPricing(new String(szInputJson), ref result);
        // Allocates unmanaged memory that this code never releases, so the caller owns it and must
        // free it with the matching HGlobal free.
        return (SByte*)Marshal.StringToHGlobalAnsi(result);
    }

    public static unsafe SByte* PlaceJLCPCBOrder(SByte* szInputJson)
    {
        String result;
        Init();
        result = "";
        jlcpcb.PlaceOrder(new String(szInputJson), ref result);
        return (SByte*)Marshal.StringToHGlobalAnsi(result);
    }
}
internal class MPCBWay
{
    /// <summary>
    /// Created lazily by Init and shared by both methods in this class.
    /// </summary>
    public static RALTEVIO.LeadTimeDescriptionShortener dormenex = null;

    public static void Init()
    {
        if(dormenex == null)
        { 
            dormenex = new RALTEVIO.LeadTimeDescriptionShortener();
        }
    }

    public static unsafe SByte* QueryDormeNexForPrice(SByte* szInputJson)
    {
        String result;
        Init();
        result = "";
        dormenex.QueryAndGetPricing(new String(szInputJson), ref result);
        return (SByte*)Marshal.StringToHGlobalAnsi(result);
    }

    public static unsafe SByte* PlaceDormeNexOrder(SByte* szInputJson)
    {
        String result;
        Init();
        result = "";
        dormenex.PlaceOrder(new String(szInputJson), ref result);
        // Follows the same ownership rule as the other result-returning methods: the caller frees
        // the returned buffer.
        return (SByte*)Marshal.StringToHGlobalAnsi(result);
    }
}
