/*
 * Holds the connection settings and parsing helpers for a PCB pricing web service. ReadParams
 * fills the server URLs, retry count and flags from a dynamic parameter object.
 * SetBoardParamsToRequest turns a board description into form fields. GoHTTP and HTTPGet send the
 * requests, and IsPricingServerAvailable probes a server through HTTPGet. The Decode helpers turn
 * the service's lead-time, shipping and fabrication-cost strings into numbers.
 */
using System.Text.RegularExpressions;
using CYREDEX;
using System.Windows.Forms;
using FGLOBAL;
using System;
using System.Globalization;
using System.Collections.Specialized;
using System.Net.Http;
using System.Threading.Tasks;
using Google.Apis.Sheets.v4.Data;
using Google.Apis.Sheets.v4;
using Newtonsoft.Json;

namespace RALTEVIO
{
    public partial class PcbPricingClient
    {
        private const string ERROR_MARK = "***ERROR: ";
        private const string INCOMPAT_TAG = "#incompatible";
        private const string END_OF_INFO_TAG = "#end_of_info";
        /// <summary>
        /// Timeouts are in whole seconds; GoHTTP applies WebOrderTimeout_sec to every POST it
        /// sends.
        /// </summary>
        private const int WebPriceTimeout_sec = 10;
        private const int WebOrderTimeout_sec = 200;


        private const int TYPE_OF_ROUTING_V_SCORING_idnum = 1;
        private const int TYPE_OF_ROUTING_TAB_ROUTING_idnum = 2;
        private const int TYPE_OF_ROUTING_CUST_V_SCORING_idnum = 4;
        private const int TYPE_OF_ROUTING_CUST_TAB_ROUTING_idnum = 5;

        private const int SOLDER_MASK_COLOR_GREEN_idnum = 0;
        private const int SOLDER_MASK_COLOR_BLUE_idnum = 1;
        private const int SOLDER_MASK_COLOR_RED_idnum = 2;
        private const int SOLDER_MASK_COLOR_BLACK_idnum = 3;
        private const int SOLDER_MASK_COLOR_YELLOW_idnum = 4;
        private const int SOLDER_MASK_COLOR_WHITE_idnum = 5;
        private const int SOLDER_MASK_COLOR_PURPLE_idnum = 6;
        private const int SOLDER_MASK_COLOR_COFFEE_idnum = 7;
        private const int SOLDER_MASK_COLOR_TRANSLUCENT_idnum = 8;

        private const string JLCPCB_SOLDER_MASK_COLOR_GREEN = "0";


        private const int SILK_SCREEN_COLOR_WHITE_idnum = 0;
        private const int SILK_SCREEN_COLOR_YELLOW_idnum = 1;
        private const int SILK_SCREEN_COLOR_BLACK_idnum = 2;

        private const int MATERIAL_TYPE_FR4  = 0;
        private const int MATERIAL_TYPE_FLEX_idnum = 8;
        private const int MATERIAL_TYPE_POLYAMID_idnum = 5;
        private const int MATERIAL_TYPE_RO4003_idnum = 10;
        private const int MATERIAL_TYPE_RO4350_idnum = 9;
        private const int MATERIAL_TYPE_ALUMINUM_idnum = 16;
        private const int MATERIAL_TYPE_ROGERS_idnum = 11;
        private const int MATERIAL_TYPE_ALUMINUM_2W_idnum = 22;


        private const int FINISH_HASL = 0;
        private const int FINISH_HASL_ROHS = 1;
        private const int FINISH_ENIG_1 = 2; //  Immersion gold 
        private const int FINISH_ENIG_2 = 6; //  Immersion gold (ENIG)
        private const int FINISH_ENIG_3 = 7; //  Immersion gold 
        private const int FINISH_HARD_GOLD = 3;
        private const int FINISH_IMMERSION_SILVER = 4;
        private const int FINISH_OSP = 5;
        private const int FINISH_NONE = 65535;

        private const int FINGERS_NONE = 0;
        private const int FINGERS_GOLD = 1;
        private const int FINGER_GOLD_BEVEL_30 = 2;
        private const int FINGER_GOLD_BEVEL_20 = 3;
        private const int FINGER_GOLD_BEVEL_45 = 4;

        private const double EXTRA_URGENT_PRICE_OPTION = -1;
        private const double ExtraPaymentForExpeditedShipping = 16;
        /// <summary>
        /// DecodeLeadTimeInDays reports one of these codes through PriceOptionType; it never
        /// produces optionExtraUrgent.
        /// </summary>
        private const int optionExtraUrgent = 1;
        private const int option24Hours = 2;
        private const int optionNormal = 0;

        ResponseCache Cache = new ResponseCache();
        string Request = "";
        /// <summary>
        /// Keeps its default of 3 only when ReadParams fails on its first read; a later failure
        /// leaves the value already read.
        /// </summary>
        int MaxAttemptsToConnect = 3; //default if error of reading
        bool CoorVersion = false;
        bool ForceUseCache = false;
        /// <summary>
        /// The three server-state flags start false.
        /// </summary>
        bool PrimaryServerIsOK = false;
        bool SecondaryServerIsOK = false;
        bool ServersChecked = false;
        /// <summary>
        /// Primary and alternative server addresses; ReadParams sets both.
        /// </summary>
        string apiURL = "";
        string apiURLAlternative = "";
        public PcbPricingClient()
        {
        }

        /// <summary>
        /// Reads five keys by name, in order. coor_version and force_use_cache are integers that
        /// count as true when greater than zero. A missing key or a bad cast is rethrown as a new
        /// exception carrying the original message, and any fields assigned before the failure keep
        /// their new values.
        /// </summary>
        public void ReadParams(dynamic Params)
        {
            try
            {
                this.MaxAttemptsToConnect = (int)Params["MaxAttemptsToConnect"];
                this.apiURL = Params["apiURL"];
                this.apiURLAlternative = Params["apiURLAlternative"];
                this.CoorVersion = ((int)Params["coor_version"]) > 0;
                this.ForceUseCache = ((int)Params["force_use_cache"]) > 0;
            }
            catch (Exception ex)
            {
                throw new Exception("Input params read error. Probably a parameter is missing from input json: " + ex.Message);
            }
        }

        /// <summary>
        /// Tries three patterns in a fixed order: hours, then a day range, then a single day count.
        /// "48 hours" gives 2.0 with optionNormal, and "24 hours" gives 1.0 with option24Hours.
        /// "3-5 days" with DecreaseLeadTime 1 gives 4. The range is checked before the single-day
        /// pattern because that pattern would also match the "5 day" part and skip the decrease.
        /// Text matching none of the patterns throws.
        /// </summary>
        void DecodeLeadTimeInDays(string JLCPCBLeadTime, double DecreaseLeadTime, out double Result, out int PriceOptionType)
        {
            Regex regex_hours = new Regex(@"(\d+)\s+hour", RegexOptions.IgnoreCase);
            Regex regex_days = new Regex(@"(\d+)-(\d+)\s+day", RegexOptions.IgnoreCase);
            Regex regex_day = new Regex(@"(\d+)\s+day", RegexOptions.IgnoreCase);

            Result = 0;
            PriceOptionType = optionNormal; // default to be replaced by checking leadTime
            MatchCollection matches;
            matches = regex_hours.Matches(JLCPCBLeadTime);
            if (matches.Count > 0)
                if (matches[0].Groups.Count > 1)
                {
                    double hours = double.Parse(matches[0].Groups[1].Value);
                    if (hours == 24)
                        PriceOptionType = option24Hours;
                    // Converts hours to days; DecreaseLeadTime is not applied on this path.
                    Result = hours / 24.0;
                    return;
                }
            matches = regex_days.Matches(JLCPCBLeadTime);
            if (matches.Count > 0)
                if (matches[0].Groups.Count > 1)
                {
                    // Uses the upper bound of the range; for "3-5 days" with DecreaseLeadTime 4.5
                    // the result is 0.5, which selects option24Hours.
                    Result = double.Parse(matches[0].Groups[2].Value) - DecreaseLeadTime;
                    if(Result<=1.0)
                        PriceOptionType = option24Hours;
                    return;
                }
            matches = regex_day.Matches(JLCPCBLeadTime);
            if (matches.Count > 0)
                if (matches[0].Groups.Count > 1)
                {
                    // A single day count is returned without subtracting DecreaseLeadTime and
                    // always keeps optionNormal.
                    Result = double.Parse(matches[0].Groups[1].Value);
                    return;
                }

            throw new Exception("buildTime format incorrect: " + JLCPCBLeadTime);
        }

        /// <summary>
        /// Parses everything after the first '$' using invariant culture and allows thousands
        /// separators, so " $1,234.50" gives 1234.5 and returns true. It returns false when there
        /// is no '$' or the remainder is not a number; in that case TryParse leaves Result at 0. A
        /// null argument throws at Trim.
        /// </summary>
        bool DecodeShipTotal(string ShipTotal, out double Result)
        {
            Result = 0;
            ShipTotal = ShipTotal.Trim();
            int l;

            for (l = 0; l < ShipTotal.Length; ++l)
            {
                if (ShipTotal[l] == '$')
                    break;
            }
            if (l < ShipTotal.Length)
            {
                string strOut = ShipTotal.Substring(l + 1);
                if (Double.TryParse(strOut, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out Result))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// After trimming, the string must start with '$' and have at least one character after it,
        /// so "$12.30" gives 12.3. A string such as "$abc" throws from Double.Parse instead of
        /// returning false.
        /// </summary>
        bool DecodeFabCost(string JLCPCBTotal, out double Result)
        {
            Result = 0;
            JLCPCBTotal = JLCPCBTotal.Trim();
            if (JLCPCBTotal.Length > 1)
            {
                if (JLCPCBTotal[0] == '$')
                {
                    string strOut = JLCPCBTotal.Substring(1);
                    Result = Double.Parse(strOut, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Add appends, so filling the same collection twice gives each key two comma-joined
        /// values. Width and length come from inch getters, which matches the fixed "units" value.
        /// </summary>
        void SetBoardParamsToRequest(JLCPCBBoardData JLCPCBBoard, NameValueCollection reqparm)
        { 
            reqparm.Add("width", JLCPCBBoard.getWidth_inch());
            reqparm.Add("length", JLCPCBBoard.getLength_inch());
            reqparm.Add("units", "inch");
            reqparm.Add("layers", JLCPCBBoard.getLayers());
            reqparm.Add("quantity", JLCPCBBoard.getQuantity());

            reqparm.Add("material-type", JLCPCBBoard.getMaterial());
            reqparm.Add("material-thickness", JLCPCBBoard.getMaterialThickness_MM());
            reqparm.Add("projects-per-board", JLCPCBBoard.getProjectsPerBoard());
            reqparm.Add("routing", JLCPCBBoard.getRouting());
            reqparm.Add("panelX", JLCPCBBoard.getPanelSizeX());
            reqparm.Add("panelY", JLCPCBBoard.getPanelSizeY());
            reqparm.Add("min-trace", JLCPCBBoard.getMinTraceGap_Mil());
            reqparm.Add("min-hole-size", JLCPCBBoard.getMinHole_MM());
            reqparm.Add("solder-mask-color", JLCPCBBoard.getSolderMaskColor());
            reqparm.Add("silk-screen-color", JLCPCBBoard.getSilkColor());
            reqparm.Add("copper-weight", JLCPCBBoard.getCopperWeight_OZ());
            reqparm.Add("inner-copper-weight", JLCPCBBoard.getInnerCopperWeight_OZ());
            reqparm.Add("surface-finish", JLCPCBBoard.getFinish());
            reqparm.Add("FINISH-thickness", JLCPCBBoard.getFinishThickness());
            reqparm.Add("exposed-copper-area-percent", JLCPCBBoard.getExposedCopperAreaPercent()); 
            reqparm.Add("gold-fingers", JLCPCBBoard.getGoldFingers());
            // These accepted-colour and accepted-finish lists are constant and are sent no matter
            // what the board specifies.
            reqparm.Add("soldermask-cad-ok", "Green,Blue,Red,Black,Yellow,White,Purple");
            reqparm.Add("finish-cad-ok", "HASL with lead, HASL lead free, Immersion gold, Immersion gold (ENIG), OSP, Hard Gold, Immersion Silver, None");
            reqparm.Add("async", "1");
            reqparm.Add("submit", "on");
        }

/// <summary>
/// Creates and disposes a new HttpClient on each call, with a 200-second timeout. The response body
/// is returned whatever the HTTP status is. A timeout surfaces as a cancellation exception from the
/// awaited task.
/// </summary>
public async Task<string> GoHTTP(string URL, MultipartFormDataContent form)
        {
            using (var client = new HttpClient())
            {
                client.Timeout = new TimeSpan(0, 0, WebOrderTimeout_sec);
                HttpResponseMessage responseObj = await client.PostAsync(URL, form).ConfigureAwait(false);
                return await responseObj.Content.ReadAsStringAsync();
            }
        }
        /// <summary>
        /// Works like GoHTTP but sends a GET and takes the timeout from the caller;
        /// IsPricingServerAvailable passes 3 seconds.
        /// </summary>
        public async Task<string> HTTPGet(string URL, int Timeout_sec)
        {
            using (var client = new HttpClient())
            {
                client.Timeout = new TimeSpan(0, 0, Timeout_sec);
                HttpResponseMessage responseObj = await client.GetAsync(URL).ConfigureAwait(false);
                return await responseObj.Content.ReadAsStringAsync();
            }
        }

        /// <summary>
        /// Makes at most two status requests to ServerURL with "?status=1" appended, blocking on
        /// .Result each time. A thrown exception clears the response and triggers the second try,
        /// and a successful call leaves the loop at once. The method returns true only if the body
        /// contains "!OK!", so an error page or an empty body gives false.
        /// </summary>
        public bool IsPricingServerAvailable(string ServerURL)
        {
            string resp = "";
            for (int l = 1; l <= 2; ++l)
            {
                try
                {
                    resp = HTTPGet(ServerURL + "?status=1", 3).Result;
                }
                catch
                {
                    resp = "";
                    continue;
                }
                break;
            }
            return resp.IndexOf("!OK!") >= 0;

        }
    }
}
