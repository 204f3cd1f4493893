/*
 * Holds the supporting types of the pricing client. It has readers for request parameters,
 * exceptions for unsupported boards, pending results and unavailable options, a web client with a
 * single timeout, and result records built from price and lead-time combinations. ResponseCache
 * stores results keyed by their input text. It gives short lifetimes to the first few consecutive
 * error results and a day to everything else. JLCPCBBoardData wraps a dynamic board object and
 * maps its numeric material, color, finish and finger codes to text values. It parses the allowed
 * trace gap, hole and thickness lists from a parameter object and reports board size in inches as
 * invariant three-decimal text.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Google.Apis.Services;
using Google.Apis.Sheets.v4;
using Google.Apis.Sheets.v4.Data;
using System.Threading;


namespace RALTEVIO
{
    public partial class PcbPricingClient
    {

        /// <summary>
        /// Reads the "consolidation" entry of the request's input parameters with an explicit cast
        /// and applies no default, so a missing or differently typed entry is not handled here.
        /// </summary>
        static private double ReadConsolidation(ref PricingRequest request)
        {
            return (double)request.InputParams["consolidation"];
        }

        static private string ReadJobId(ref PricingRequest request)
        {
            return (string)request.InputParams["jobid"];
        }

        /// <summary>
        /// The key is capitalised, unlike the keys of the other two readers.
        /// </summary>
        static private double ReadExtraDays(ref PricingRequest request)
        {
            return (double)request.InputParams["ExtraDays"];
        }

        /// <summary>
        /// Thrown when the board asks for something the instant quote cannot express.
        /// TranslateMaterial raises it for an unmapped material, with a message prefixed for the
        /// user.
        /// </summary>
        public class JLCPCBIncompatException : Exception
        {
            public JLCPCBIncompatException(string Reason)
                : base(Reason)
            {
            }
        }
        public class JLCPCBPendingResultException : Exception
        {
            public string job_id;
            /// <summary>
            /// Carries the job id so whoever catches the exception can tell which calculation is
            /// still pending.
            /// </summary>
            public JLCPCBPendingResultException(string job_id)
                : base("Pending price calc result")
            {
                this.job_id = job_id;
            }
        }
        public class JLCPCBOptionNotAvailableException : Exception
        {
            public JLCPCBOptionNotAvailableException(string Reason)
                : base(Reason)
            {
            }
        }

        class PricingWebClient : WebClient
        {
            public int Timeout { get; set; }
            /// <summary>
            /// Applies the same Timeout value, in milliseconds, to the whole request and to each
            /// read or write on its stream. The cast assumes an HTTP or HTTPS request, and another
            /// URI scheme makes it throw.
            /// </summary>
            protected override WebRequest GetWebRequest(Uri uri)
            {
                WebRequest wr = base.GetWebRequest(uri);
                wr.Timeout = Timeout;
                ((HttpWebRequest)wr).ReadWriteTimeout = Timeout;
                return wr;
            }
        }

        public class PriceTimeCombo
        {
            public double FabRawLeadTime = 0;
            public double FabLeadTime = 0;
            public int ShipOptionID = 0;
            public bool apifailure = false;
            public int Quantity = 0;
            public int QuantitySingleAdjusted = 0;
            public double FabCost = 0;
            public double RawFabCost = 0;
            public double ShipTotal = 0;
            public double ShipTotalNonConsolidated = 0;
            /// <summary>
            /// Defaults to 1, while every other numeric field starts at 0.
            /// </summary>
            public double ShipConsolidation = 1;
            public double ShipDays = 0;
            public bool IsValid = true;
            public int AccumulationDays = 0;
            public int Prototype = 0;
            public string Type = "Normal";
            public string InvalidityReason = "";
            public string Desc = "";
        }

        public class JLCPCBResult
        {
            public string Error = "";
            public string Incompat = "";
            public string WebJobID = "";
            public bool PendingResult = false;
            public string Notes = "";
            public int UnavailableOption = 0;
            public int AttemptsToConnect = 0;
            public int Time_sec = 0;
            public bool FromInternalCache = false;
            /// <summary>
            /// Starts as an empty list, so combos can be added without a null check.
            /// </summary>
            public List<PriceTimeCombo> Combos = new List<PriceTimeCombo>();
        }

        public class JLCPCBOrderResult
        {
            public bool Success = false;
            public string Message = "";
            public string Url = "";
        }

        public class ResponseCache
        {
            public List<CacheItem> Cache = new List<CacheItem>();
            /// <summary>
            /// Counts error results added in a row, and a result without an error resets it to
            /// zero.
            /// </summary>
            int ErrorsCount = 0;
            public class CacheItem
            {
                public String InputData = "";
                public JLCPCBResult Result = null;
                public DateTime TTL = DateTime.Now;
            }
            /// <summary>
            /// Example: three error results in a row get counts 1, 2 and 3 and a one-minute
            /// lifetime each. The fourth gets count 4 and the full 24 hours, as do later errors
            /// until a clean result resets the count. The method reads item.Result.Error, so a null
            /// Result or Error throws.
            /// </summary>
            DateTime FigureOutTTL(CacheItem item)
            {
                DateTime ret = DateTime.Now.AddHours(24);
                if (item.Result.Error.Trim() != "")
                {
                    ErrorsCount++;
                    if (ErrorsCount < 4) ret = DateTime.Now.AddMinutes(1);
                }
                else
                    ErrorsCount = 0;

                return ret;
            }

            public void DeleteOldItems()
            {
                DateTime dt = DateTime.Now;
                // Walks backwards so RemoveAt does not shift items that are still to be checked.
                for (int i = Cache.Count - 1; i >= 0; i--) if (Cache[i].TTL < dt) Cache.RemoveAt(i);
            }

            /// <summary>
            /// Matches input text exactly and returns the first match, which is the oldest one
            /// added, or null when none matches. TTL is not checked here, so an expired entry is
            /// still returned until DeleteOldItems removes it.
            /// </summary>
            public JLCPCBResult Retrieve(String InputData)
            {
                foreach (CacheItem item in Cache)
                    if (item.InputData == InputData) return item.Result;
                return null;
            }
            public void Add(String InputData, JLCPCBResult Result)
            {
                // Empty input text is never stored. Duplicates are not checked, so re-adding the
                // same input appends a second entry that Retrieve cannot reach while the first
                // remains.
                if (InputData == "") return;
                CacheItem ci = new CacheItem();
                ci.InputData = InputData;
                ci.Result = Result;
                // The TTL has to be set after Result is assigned, because FigureOutTTL reads the
                // result's error.
                ci.TTL = FigureOutTTL(ci);
                Cache.Add(ci);
            }

        }

        public class CancelProcess : Exception
        {
            public CancelProcess() { }

            public CancelProcess(string message)
                : base(message) { }

            public CancelProcess(string message, Exception inner)
                : base(message, inner) { }

        }

        public partial class JLCPCBBoardData
        {
            /// <summary>
            /// The board is dynamic, so the "width", "length" and "layers" keys are resolved at run
            /// time, and a missing or mistyped one fails only when its getter is called.
            /// </summary>
            dynamic Board = null;

            /// <summary>
            /// Maps the board's material code to the value used in the quote. Any other code throws
            /// the incompatibility exception instead of falling back to a default.
            /// </summary>
            string TranslateMaterial(int P2PMaterial)
            {
                switch (P2PMaterial)
                {
                    case MATERIAL_TYPE_FR4: return "0";
                    case MATERIAL_TYPE_ALUMINUM_idnum: return "Aluminum — 1.0W/(m*k)";
                    case MATERIAL_TYPE_ALUMINUM_2W_idnum: return "Aluminum — 1.0W/(m*k)";
                    case MATERIAL_TYPE_RO4003_idnum: return "RO4003";
                    case MATERIAL_TYPE_RO4350_idnum: return "RO4350";
                    case MATERIAL_TYPE_FLEX_idnum: return "18";
                    default: throw new JLCPCBIncompatException("@foruser: Instant quotation is not available for the material selected.");
                }
            }

            IntValueMap SolderMaskColorMap = new IntValueMap();
            IntValueMap SilkColorMap = new IntValueMap();
            IntValueMap FinishMap = new IntValueMap();
            IntValueMap FinishThickMap = new IntValueMap();
            IntValueMap FingersMap = new IntValueMap();
            PossibleFloatValuesList PossibleMinTraceGap = new PossibleFloatValuesList();
            PossibleFloatValuesList PossibleMinHole = new PossibleFloatValuesList();
            PossibleFloatValuesList PossibleThicknesses = new PossibleFloatValuesList();
            /// <summary>
            /// Comes from the optional DecreaseLeadTime parameter and stays 0 when that parameter
            /// is absent or not a number.
            /// </summary>
            public double DecreaseLeadTime_days = 0;

            /// <summary>
            /// Params is read by dynamic indexing. The three list parameters are required, and a
            /// missing one fails when its text is split.
            /// </summary>
            public JLCPCBBoardData(object DrasaVoBoardData, object Params)
            {
                char[] SplitChars = { ',', ';' };
                this.Board = DrasaVoBoardData;
                SolderMaskColorMap.Add(SOLDER_MASK_COLOR_GREEN_idnum, JLCPCB_SOLDER_MASK_COLOR_GREEN);
                SolderMaskColorMap.Add(SOLDER_MASK_COLOR_BLACK_idnum, "1");
                SolderMaskColorMap.Add(SOLDER_MASK_COLOR_BLUE_idnum, "2");
                SolderMaskColorMap.Add(SOLDER_MASK_COLOR_RED_idnum, "3");
                SolderMaskColorMap.Add(SOLDER_MASK_COLOR_PURPLE_idnum, "4");
                SolderMaskColorMap.Add(SOLDER_MASK_COLOR_WHITE_idnum, "5");
                SolderMaskColorMap.Add(SOLDER_MASK_COLOR_YELLOW_idnum, "6");
                SilkColorMap.Add(SILK_SCREEN_COLOR_WHITE_idnum, "0");
                SilkColorMap.Add(SILK_SCREEN_COLOR_BLACK_idnum, "2");
                FinishMap.Add(FINISH_HASL, "Tin-Lead HASL");
                FinishMap.Add(FINISH_HASL_ROHS, "ROHS HASL");
                FinishMap.Add(FINISH_ENIG_1, "ENIG");
                FinishMap.Add(FINISH_ENIG_2, "ENIG");
                FinishMap.Add(FINISH_ENIG_3, "ENIG");
                FinishMap.Add(FINISH_OSP, "OSP");
                FinishMap.Add(FINISH_IMMERSION_SILVER, "Immersion");
                FinishMap.Add(FINISH_NONE, "None");
                // Only the three ENIG finishes get a thickness entry.
                FinishThickMap.Add(FINISH_ENIG_1, "1");
                FinishThickMap.Add(FINISH_ENIG_2, "2");

                FinishThickMap.Add(FINISH_ENIG_3, "3");
                FingersMap.Add(FINGERS_NONE, "None");
                FingersMap.Add(FINGERS_GOLD, "Flat");
                FingersMap.Add(FINGER_GOLD_BEVEL_30, "Bevel");
                String s = (string)((dynamic)Params)["PossibleMinTraceGap"];
                // Trace/gap values are parsed as integers, while hole sizes and thicknesses are
                // parsed as doubles. Any entry that is empty or malformed, including one left by a
                // trailing separator, throws a FormatException. Decimals are read with a point, whatever the machine's
                // culture.
                foreach (String ms in s.Split(SplitChars)) PossibleMinTraceGap.Add(Int32.Parse(ms));
                s = (string)((dynamic)Params)["PossibleMinHole"];
                foreach (String ms in s.Split(SplitChars)) PossibleMinHole.Add(double.Parse(ms, CultureInfo.InvariantCulture));
                s = (string)((dynamic)Params)["PossibleThicknesses"];
                foreach (String ms in s.Split(SplitChars)) PossibleThicknesses.Add(double.Parse(ms, CultureInfo.InvariantCulture));
                s = "";
                // Reading the parameter may throw, for example when the key is absent, and any
                // exception leaves s empty.
                try
                {
                    s = (string)((dynamic)Params)["DecreaseLeadTime"];
                }
                catch
                {
                    s = "";
                }
                // TryParse fails on empty text, so a missing value gives 0 days, while "2.5" gives
                // 2.5 days whatever the machine's culture.
                if (!double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out DecreaseLeadTime_days)) DecreaseLeadTime_days = 0;
            }


            public string getWidth_inch()
            {
                double w = FGLOBAL.native.to_inch((double)Board["width"]);
                // Formatted to three decimals, for example 2.5 becomes "2.500". The decimal
                // separator is always a point.
                return String.Format(CultureInfo.InvariantCulture, "{0:0.000}", w);
            }
            public string getLength_inch()
            {
                // Uses the same inch conversion and three-decimal invariant format as the width.
                double l = FGLOBAL.native.to_inch((double)Board["length"]);
                return String.Format(CultureInfo.InvariantCulture, "{0:0.000}", l);
            }
            public string getLayers()
            {
                // The layer count is cast to int before being turned into text, so 4 becomes "4".
                return ((int)Board["layers"]).ToString();
            }
        }

    }
}
