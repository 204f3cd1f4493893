/*
 * Exposes managed features to native callers through static entry points that convert ANSI C
 * strings to .NET strings and forward to dialogs, web, file and ordering helpers. Strings going
 * back out are copied into unmanaged memory with Marshal.StringToHGlobalAnsi, so the native side
 * owns each returned pointer and must release it through MFreeMem or FreeWrapperString, which both
 * call Marshal.FreeHGlobal. The POINTD helpers write two doubles directly through raw pointers,
 * with x at byte offset 0 and y at byte offset 8.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Reflection;
using System.Security;
using NativeBridge;

internal class Module1
{
   internal static int MGetPasteWithNetsMode()
   {
      return new CYREDEX.dialogPasteWithNets().Do();
   }

   internal unsafe static int MOrderPlacedPopup(sbyte* szThank, sbyte* szText)
   {
      return new CYREDEX.OrderPlacedPopup().Do(new string(szThank), new string(szText));
   }

   /// <summary>
   /// The one-byte U1 marshalling means the native caller passes a single-byte bool. True only
   /// opens the certificate page; false runs the full Do flow instead.
   /// </summary>
   internal static void MConfirmTaxExempt([MarshalAs(UnmanagedType.U1)]  bool bJustOpenCertPage)
   {
      CYREDEX.ConfirmTaxExempt confirmTaxExempt = new CYREDEX.ConfirmTaxExempt();
      if (bJustOpenCertPage)
      {
         confirmTaxExempt.OpenCertificatePage();
      }
      else
      {
         confirmTaxExempt.Do();
      }
   }

   internal unsafe static int MTestForm(sbyte* szCaption, sbyte* szPrompt)
   {
      return new CYREDEX.TestForm().Do(new string(szCaption), new string(szPrompt));
   }

   internal static int MGetNumOfExtraPassesForRouterDialog(int nDefPassesNum)
   {
      return new CYREDEX.RouterExtraPasses().Do(nDefPassesNum);
   }

   /// <summary>
   /// Releases memory returned by the string-producing methods here; a null pointer is skipped.
   /// </summary>
   internal unsafe static void MFreeMem(void* Pointer)
   {
      if (Pointer != null)
      {
         Marshal.FreeHGlobal((IntPtr)Pointer);
      }
   }

   /// <summary>
   /// Reads the pointer-sized value stored 4 bytes into the CMWrapper, so it depends on that native
   /// layout keeping the field at that offset.
   /// </summary>
   internal unsafe static void* GetWrapperPointer(CMWrapper* i)
   {
      return *(void**)((byte*)i + 4);
   }

   internal unsafe static void ConvertEagle(CNETEagleConverter* i, sbyte* pszInputDir, sbyte* pszOutDir, sbyte* pszBranch, void* pwnd)
   {
      // The native window pointer is wrapped as an IntPtr handle so the importer can use it as its
      // owner window.
      CMWnd wnd = new CMWnd(new IntPtr(pwnd));
      new FSHARP.CEagleImporter(new string(pszInputDir), new string(pszOutDir), new string(pszBranch), wnd).Go();
   }

   /// <summary>
   /// Zeroes both coordinates and returns the same pointer so the native caller can chain or assign
   /// the result.
   /// </summary>
   internal unsafe static POINTD* InitPoint(POINTD* i)
   {
      *(double*)i = 0.0;
      *(double*)((byte*)i + 8) = 0.0;
      return i;
   }

   /// <summary>
   /// Copies P's x and y into i; the result is the same as AssignPoint.
   /// </summary>
   internal unsafe static POINTD* InitPoint(POINTD* i, POINTD* P)
   {
      *(double*)i = *(double*)P;
      *(double*)((byte*)i + 8) = *(double*)((byte*)P + 8);
      return i;
   }

   internal unsafe static POINTD* AssignPoint(POINTD* i, POINTD* p)
   {
      *(double*)i = *(double*)p;
      *(double*)((byte*)i + 8) = *(double*)((byte*)p + 8);
      return i;
   }

   internal unsafe static void ResetPoint(POINTD* i)
   {
      *(double*)i = 0.0;
      *(double*)((byte*)i + 8) = 0.0;
   }

   /// <summary>
   /// For example, SetPoint(p, 1.5, -2.0) stores 1.5 in bytes 0 to 7 and -2.0 in bytes 8 to 15 of
   /// p.
   /// </summary>
   internal unsafe static void SetPoint(POINTD* i, double x1, double y1)
   {
      *(double*)i = x1;
      *(double*)((byte*)i + 8) = y1;
   }

   internal unsafe static sbyte* MQueryDormeNexForPrice(sbyte* szInputJson)
   {
      return MPCBWay.QueryDormeNexForPrice(szInputJson);
   }

   internal unsafe static sbyte* MPlaceDormeNexOrder(sbyte* szInputJson)
   {
      return MPCBWay.PlaceDormeNexOrder(szInputJson);
   }

   internal unsafe static sbyte* MRunPriceChangeAnalyzer(sbyte* szDir, sbyte* szBaseFile)
   {
      string path = new string(szDir);
      RALTEVIO.PriceChangeAnalyzer priceChangeAnalyzer;
      string baseFile = new string(szBaseFile);
      // Go must run before getReport, since the report is read only after the analysis call.
      priceChangeAnalyzer = new RALTEVIO.PriceChangeAnalyzer(path, baseFile);
      priceChangeAnalyzer.Go();
      // The report is copied into a new unmanaged ANSI buffer that the caller frees.
      return (sbyte*)Marshal.StringToHGlobalAnsi(priceChangeAnalyzer.getReport()).ToPointer();
   }

   internal unsafe static sbyte* MQueryJLCPCBForPrice(sbyte* szInputJson)
   {
      return MJLCPCB.QueryJLCPCBForPrice(szInputJson);
   }

   internal unsafe static sbyte* MPlaceJLCPCBOrder(sbyte* szInputJson)
   {
      return MJLCPCB.PlaceJLCPCBOrder(szInputJson);
   }

   /// <summary>
   /// U1 returns the result as a single byte, 0 or 1, rather than a four-byte integer.
   /// </summary>
   [return: MarshalAs(UnmanagedType.U1)]
   internal unsafe static bool MPlaceOrder(sbyte* szOrderFileName, sbyte* szBody, sbyte* szOrderInfoJson)
   {
      return MOrdering.PlaceOrder(szOrderFileName, szBody, szOrderInfoJson);
   }

   [return: MarshalAs(UnmanagedType.U1)]
   internal static bool MTestUploadToWebConnection()
   {
      return MOrdering.TestConnection();
   }

   [return: MarshalAs(UnmanagedType.U1)]
   internal unsafe static bool MSendTechSupport(sbyte* szOrderFileName, sbyte* szBody, sbyte* szOrderInfoJson)
   {
      return MOrdering.SendTechSupport(szOrderFileName, szBody, szOrderInfoJson);
   }

   [return: MarshalAs(UnmanagedType.U1)]
   internal unsafe static bool MSendFeedback(sbyte* szOrderFileName, sbyte* szBody, sbyte* szOrderInfoJson)
   {
      return MOrdering.SendFeedback(szOrderFileName, szBody, szOrderInfoJson);
   }

   [return: MarshalAs(UnmanagedType.U1)]
   internal unsafe static bool MSendCrashReport(sbyte* szOrderFileName, sbyte* szBody, sbyte* szOrderInfoJson)
   {
      return MOrdering.SendCrashReport(szOrderFileName, szBody, szOrderInfoJson);
   }

   [return: MarshalAs(UnmanagedType.U1)]
   internal unsafe static bool MSendError(sbyte* szOrderFileName, sbyte* szBody, sbyte* szOrderInfoJson)
   {
      return MOrdering.SendError(szOrderFileName, szBody, szOrderInfoJson);
   }

   internal static double MGetAmperage(double dTraceWidth_native, double dCopperWeight_oz, int IsInternal)
   {
      return FGLOBAL.TraceCalculator.GetAmperage(dTraceWidth_native, dCopperWeight_oz, IsInternal);
   }

   internal static int MIncr(int i)
   {
      return FGLOBAL.NumUtils.Incr(i);
   }

   internal unsafe static int AddContactToCRM(sbyte* szEmail, sbyte* szFirstName, sbyte* szLastName, sbyte* company, sbyte* country, sbyte* phone, sbyte* addr1, sbyte* addr2, sbyte* city, sbyte* state, sbyte* zip, int Reason)
   {
      // Go runs synchronously, and any exception it throws propagates to the caller.
      new FGLOBAL.WebUtils.OntraportCRM(new string(szEmail), new string(szFirstName), new string(szLastName), new string(company), new string(country), new string(phone), new string(addr1), new string(addr2), new string(city), new string(state), new string(zip), Reason).Go();
      // Reaching this line returns 1 whatever Go did, so the value does not report the outcome.
      return 1;
   }

   internal unsafe static void MOpenLink(sbyte* szLink)
   {
      CYREDEX.WebUtils.gotoURL(new string(szLink), false);
   }

   internal unsafe static sbyte* MGetSSOptionsFileContent(sbyte* szSettingsFile, bool* bSuccess)
   {
      // The text starts empty, so if the read fails an empty buffer is still allocated and
      // returned.
      string text = "";
      *bSuccess = RALTEVIO.GoogleSheet.GetSSOptionsFileContent(new string(szSettingsFile), ref text);
      return (sbyte*)Marshal.StringToHGlobalAnsi(text).ToPointer();
   }

   internal unsafe static sbyte* MLoadSettingsFromGoogleSheet(sbyte* szSettingsFile, sbyte* szGoogleSSAccessOptions)
   {
      // Starts empty, so an empty string comes back unless UpdateSSOptionsFile writes a message
      // into it.
      string errorMessage = "";
      RALTEVIO.GoogleSheet.UpdateSSOptionsFile(new string(szSettingsFile), new string(szGoogleSSAccessOptions), ref errorMessage);
      return (sbyte*)Marshal.StringToHGlobalAnsi(errorMessage).ToPointer();
   }

   internal unsafe static void MCleanDirectory(sbyte* szDir)
   {
      FGLOBAL.MiscUtils.CleanDirectory(new string(szDir));
   }

   internal unsafe static int MWriteFile(sbyte* szFile, sbyte* szText)
   {
      // The integer result comes straight from WriteAllText.
      return FGLOBAL.MiscUtils.WriteAllText(new string(szFile), new string(szText));
   }

   internal unsafe static sbyte* MGetUserInfoFromIP()
   {
      return (sbyte*)Marshal.StringToHGlobalAnsi(CYREDEX.WebUtils.GetUserInfoFromIP()).ToPointer();
   }

   internal unsafe static sbyte* MhttpRequest(sbyte* szURL, sbyte* PostData, sbyte* jsonParams)
   {
      // All three arguments are converted before the call, and the response body comes back as a
      // caller-owned ANSI buffer.
      return (sbyte*)Marshal.StringToHGlobalAnsi(CYREDEX.WebUtils.httpRequest(new string(szURL), new string(PostData), new string(jsonParams))).ToPointer();
   }

   internal unsafe static sbyte* MRTF2Text(sbyte* szRTF)
   {
      return (sbyte*)Marshal.StringToHGlobalAnsi(FGLOBAL.MiscUtils.RTF2Text(new string(szRTF))).ToPointer();
   }

   internal unsafe static sbyte* MEscapeForJson(sbyte* szText)
   {
      return (sbyte*)Marshal.StringToHGlobalAnsi(FGLOBAL.MiscUtils.EscapeForJson(new string(szText))).ToPointer();
   }

   internal unsafe static sbyte* MReadFile(sbyte* szFile)
   {
      // The file text is returned in unmanaged memory that the caller must free with MFreeMem or
      // FreeWrapperString.
      return (sbyte*)Marshal.StringToHGlobalAnsi(FGLOBAL.MiscUtils.LoadAllText(new string(szFile))).ToPointer();
   }

   /// <summary>
   /// Releases a string returned by the methods above; the wrapper pointer i is not read.
   /// </summary>
   internal unsafe static void FreeWrapperString(CMWrapper* i, sbyte* str)
   {
      Marshal.FreeHGlobal((IntPtr)str);
   }
}
