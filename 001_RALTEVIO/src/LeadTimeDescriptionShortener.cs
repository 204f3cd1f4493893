/*
 * Parses lead-time, shipping and fab-cost text into numbers and handles the HTTP side of board
 * pricing. ReadParams loads the retry count, the two service URLs and two flags from a dynamic
 * parameter object, and should run before anything that relies on those fields.
 * DecodeLeadTimeInDays, DecodeShipTotal and DecodeFabCost each turn one text field into a double
 * and return false when the text has no recognised form. SetBoardParamsToRequest copies a
 * DormeNexBoardData into form fields. GoHTTP, HTTPGet and IsPricingServerAvailable make the
 * network calls, each with its own short-lived HttpClient.
 */
using System;
using System.Globalization;
using FGLOBAL;
using System.Threading;
using System.Web.Script.Serialization;
using System.Text.RegularExpressions;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Net.Http;

namespace RALTEVIO
{
    public partial class LeadTimeDescriptionShortener
    {
        const string ERROR_MARK = "***ERROR: ";
        const string INCOMPAT_TAG = "#incompatible";
        const string END_OF_INFO_TAG = "#end_of_info";

        /// <summary>
        /// Seconds. GoHTTP uses WebOrderTimeout_sec for every POST, while HTTPGet takes its timeout
        /// from the caller.
        /// </summary>
        const int WebPriceTimeout_sec = 10;
        const int WebOrderTimeout_sec = 200;

        const int TYPE_OF_ROUTING_V_SCORING_idnum = 1;
        const int TYPE_OF_ROUTING_TAB_ROUTING_idnum = 2;
        const int TYPE_OF_ROUTING_CUST_V_SCORING_idnum = 4;
        const int TYPE_OF_ROUTING_CUST_TAB_ROUTING_idnum = 5;

        const int SOLDER_MASK_COLOR_GREEN_idnum = 0;
        const int SOLDER_MASK_COLOR_BLUE_idnum = 1;
        const int SOLDER_MASK_COLOR_RED_idnum = 2;
        const int SOLDER_MASK_COLOR_BLACK_idnum = 3;
        const int SOLDER_MASK_COLOR_YELLOW_idnum = 4;
        const int SOLDER_MASK_COLOR_WHITE_idnum = 5;
        const int SOLDER_MASK_COLOR_PURPLE_idnum = 6;
        const int SOLDER_MASK_COLOR_COFFEE_idnum = 7;
        const int SOLDER_MASK_COLOR_TRANSLUCENT_idnum = 8;
        const string DORMENEX_SOLDER_MASK_COLOR_GREEN = "0";

        const int SILK_SCREEN_COLOR_WHITE_idnum = 0;
        const int SILK_SCREEN_COLOR_YELLOW_idnum = 1;
        const int SILK_SCREEN_COLOR_BLACK_idnum = 2;

        const int MATERIAL_TYPE_FR4 = 0;
        const int MATERIAL_TYPE_FLEX_idnum = 8;           // Flexible PCB
        const int MATERIAL_TYPE_POLYAMID_idnum = 5;       // R-4100
        const int MATERIAL_TYPE_RO4003_idnum = 10;        // Rogers RO3003/RO3010/RO3035/RO5880
        const int MATERIAL_TYPE_RO4350_idnum = 9;         // Rogers RO4350
        const int MATERIAL_TYPE_ALUMINUM_idnum = 16;      // Aluminum heat sink
        const int MATERIAL_TYPE_ROGERS_idnum = 11;

        const int MATERIAL_TYPE_ALUMINUM_2W_idnum = 22;     // Aluminum base PCB

        const int FINISH_HASL = 0;
        const int FINISH_HASL_ROHS = 1;
        const int FINISH_ENIG_1 = 2;
        const int FINISH_ENIG_2 = 6;
        const int FINISH_ENIG_3 = 7;
        const int FINISH_HARD_GOLD = 3;
        const int FINISH_IMMERSION_SILVER = 4;
        const int FINISH_OSP = 5;
        const int FINISH_NONE = 65535;

        const int FINGERS_NONE = 0;
        const int FINGERS_GOLD = 1;
        const int FINGER_GOLD_BEVEL_30 = 2;
        const int FINGER_GOLD_BEVEL_20 = 3;
        const int FINGER_GOLD_BEVEL_45 = 4;

        const double EXTRA_URGENT_PRICE_OPTION = -1.0;

        ResponseCache Cache = new ResponseCache();
        string Request = "";

        int MaxAttemptsToConnect = 3;
        bool CoorVersion = false;
        bool ForceUseCache = false;
        bool PrimaryServerIsOK = false;
        bool SecondaryServerIsOK = false;
        bool ServersChecked = false;

        const double ExtraPaymentForExpeditedShipping = 16;  // $16

        /// <summary>
        /// Values DecodeLeadTimeInDays writes to PriceOptionType; optionNormal is its default when
        /// the text has no 24-hour count, no Urgent word and no range ending at one day or less.
        /// </summary>
        const int optionExtraUrgent = 1;
        const int option24Hours = 2;
        const int optionNormal = 0;

        string apiURL = "";
        string apiURLAlternative = "";

        public LeadTimeDescriptionShortener()
        {
        }

        /// <summary>
        /// Reads keys by exact name. A missing key or a value that cannot be cast to int lands in
        /// the catch and is rethrown with the original message appended. Fields assigned before the
        /// failing key keep their new values.
        /// </summary>
        public void ReadParams(dynamic Params)
        {
            try
            {
                MaxAttemptsToConnect = (int)Params["MaxAttemptsToConnect"];

                apiURL = Params["apiURL"];
                apiURLAlternative = Params["apiURLAlternative"];

                // Any positive number turns the flag on; zero or a negative value leaves it off.
                CoorVersion = (int)Params["coor_version"] > 0;
                ForceUseCache = (int)Params["force_use_cache"] > 0;
            }
            catch (Exception exc)
            {
                throw new Exception("Input params read error. Probably a parameter is missing from input json: " + exc.Message);
            }
        }

        /// <summary>
        /// Tries four patterns in fixed order and stops at the first hit: hours, the word Urgent, a
        /// day range, then a single day count. Result is always in days, and the method returns
        /// false with Result 0 when nothing matches.
        /// </summary>
        bool DecodeLeadTimeInDays(string DormeNexLeadTime, double DecreaseLeadTime, out double Result, out int PriceOptionType)
        {
            // The hour pattern needs the digits directly before 'hour', so '24hour' matches but
            // '24 hours' does not and falls through to the later checks.
            var HourRE = new Regex("(\\d+)hour", RegexOptions.IgnoreCase);
            var DayRE1 = new Regex("(\\d+)-(\\d+)\\s+day", RegexOptions.IgnoreCase);
            var DayRE2 = new Regex("(\\d+)\\s+day", RegexOptions.IgnoreCase);

            Result = 0.0;
            PriceOptionType = LeadTimeDescriptionShortener.optionNormal;

            var amatch = HourRE.Matches(DormeNexLeadTime);

            if (amatch.Count > 0)
            {
                if (amatch[0].Groups.Count > 1)  // match!
                {
                    double Val = double.Parse(amatch[0].Groups[1].Value);

                    // Only exactly 24 hours counts as the 24-hour option; '48hour' gives Result
                    // 2.0 with optionNormal.
                    if (Val == 24.0)
                        PriceOptionType = LeadTimeDescriptionShortener.option24Hours;

                    Result = Val / 24.0;

                    return true;
                }
            }

            // Checked after the hour pattern, so text holding both an hour count and Urgent is
            // read by its hours.
            if (Regex.IsMatch(DormeNexLeadTime, "Urgent", RegexOptions.IgnoreCase))
            {
                Result = 0.25;
                PriceOptionType = LeadTimeDescriptionShortener.optionExtraUrgent;
                return true;
            }
            else
            {
                // The range pattern must be tried before DayRE2, which on '3-4 days' would match
                // only '4 day' and skip the DecreaseLeadTime subtraction.
                amatch = DayRE1.Matches(DormeNexLeadTime);

                if (amatch.Count > 0)
                {
                    if (amatch[0].Groups.Count > 1)  // match!
                    {
                        // Takes the upper bound minus DecreaseLeadTime. '3-4 days' with
                        // DecreaseLeadTime 3 gives 1.0, which is at most 1 and becomes
                        // option24Hours; with 0 it gives 4.0 and stays normal.
                        Result = double.Parse(amatch[0].Groups[2].Value) - DecreaseLeadTime; // get Max

                        if (Result <= 1.0)
                            PriceOptionType = LeadTimeDescriptionShortener.option24Hours;

                        return true;
                    }
                }

                amatch = DayRE2.Matches(DormeNexLeadTime);

                if (amatch.Count > 0)
                {
                    if (amatch[0].Groups.Count > 1)  // match!
                    {
                        // A single count such as '5 days' gives 5.0 with no DecreaseLeadTime
                        // subtraction and keeps optionNormal.
                        Result = double.Parse(amatch[0].Groups[1].Value);
                        return true;
                    }
                }

                return false;
            }
        }

        // IN:   Shipping: $16.00
        // OUT:  16.00
        bool DecodeShipTotal(string ShipTotal, out double Result)
        {
            Result = 0.0;
            ShipTotal = ShipTotal.Trim();

            int idx;

            // Leaves idx equal to the length when there is no '$', so the next test fails and the
            // method returns false.
            for (idx = 0; idx < ShipTotal.Length; idx++)
                if (ShipTotal[idx] == '$')
                    break;

            if (idx < ShipTotal.Length)
            {
                // Everything after the first '$' is parsed, so "Shipping: $16.00" gives 16.0. Text
                // with trailing words returns false; a comma is read as a thousands separator.
                string FSt = ShipTotal.Substring(idx + 1);

                if(double.TryParse(FSt, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out Result))
				    return true;
            }

            return false;
        }

        // IN:   $2.20
        // OUT:  2.2
        bool DecodeFabCost(string DormeNexTotal, out double Result)
        {
            Result = 0.0;
            DormeNexTotal = DormeNexTotal.Trim();

            // Needs at least one character after the '$'; a lone '$' or text not starting with '$'
            // returns false.
            if (DormeNexTotal.Length > 1)
            {
                if (DormeNexTotal[0] == '$')
                {
                    string FSt = DormeNexTotal.Substring(1);
                    // Unlike DecodeShipTotal this uses Parse, so text such as '$abc' throws
                    // instead of returning false. Commas are accepted as thousands separators, so
                    // '$1,200.00' gives 1200.
                    Result = double.Parse(FSt, CultureInfo.InvariantCulture);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// NameValueCollection.Add appends to an existing key, so calling this twice on the same
        /// collection gives comma-joined values rather than replacing them. Width and length are
        /// sent in inches, matching the units field, while thickness and hole size come from the
        /// millimetre getters.
        /// </summary>
        void SetBoardParamsToRequest(DormeNexBoardData DormeNexBoard, NameValueCollection reqparm)
        {
            reqparm.Add("width", DormeNexBoard.getWidth_inch());
            reqparm.Add("length", DormeNexBoard.getLength_inch());
            reqparm.Add("units", "inch");
            reqparm.Add("layers", DormeNexBoard.getLayers());
            reqparm.Add("quantity", DormeNexBoard.getQuantity());
            reqparm.Add("material-type", DormeNexBoard.getMaterial());
            reqparm.Add("material-thickness", DormeNexBoard.getMaterialThickness_MM());
            reqparm.Add("projects-per-board", DormeNexBoard.getProjectsPerBoard());
            reqparm.Add("routing", DormeNexBoard.getRouting());
            reqparm.Add("panelX", DormeNexBoard.getPanelSizeX());
            reqparm.Add("panelY", DormeNexBoard.getPanelSizeY());
            reqparm.Add("min-trace", DormeNexBoard.getMinTraceGap_Mil());
            reqparm.Add("min-hole-size", DormeNexBoard.getMinHole_MM());
            reqparm.Add("solder-mask-color", DormeNexBoard.getSolderMaskColor());
            reqparm.Add("silk-screen-color", DormeNexBoard.getSilkColor());
            reqparm.Add("copper-weight", DormeNexBoard.getCopperWeight_OZ());
            reqparm.Add("inner-copper-weight", DormeNexBoard.getInnerCopperWeight_OZ());
            reqparm.Add("surface-finish", DormeNexBoard.getFinish());
            reqparm.Add("FINISH-thickness", DormeNexBoard.getFinishThickness());
            reqparm.Add("exposed-copper-area-percent", DormeNexBoard.getExposedCopperAreaPercent());
            reqparm.Add("gold-fingers", DormeNexBoard.getGoldFingers());

            // These two lists are fixed text and do not depend on the board passed in.
            reqparm.Add("soldermask-cad-ok", "Green,Blue,Red,Black,Yellow,White,Purple");
            reqparm.Add("finish-cad-ok", "HASL with lead, HASL lead free, Immersion gold, Immersion gold (ENIG), OSP, Hard Gold, Immersion Silver, None");

            reqparm.Add("async", "1");
            reqparm.Add("submit", "on");
        }

        /// <summary>
        /// Posts the multipart form and returns the response body whatever the HTTP status.
        /// Exceeding WebOrderTimeout_sec surfaces as an exception from the awaited task.
        /// </summary>
        public async Task<string> GoHTTP(string URL, MultipartFormDataContent form)
        {
            using (var client = new HttpClient())
            {
                client.Timeout = new TimeSpan(0, 0, WebOrderTimeout_sec); // timeout 

                HttpResponseMessage responseObj = await client.PostAsync(URL, form).ConfigureAwait(false);

                return await responseObj.Content.ReadAsStringAsync();
            }
        }

        /// <summary>
        /// Same pattern as GoHTTP but a GET, with the timeout given in seconds by the caller.
        /// </summary>
        public async Task<string> HTTPGet(string URL, int Timeout_sec)
        {
            using (var client = new HttpClient())
            {
                client.Timeout = new TimeSpan(0, 0, Timeout_sec); // timeout after XXX sec

                HttpResponseMessage responseObj = await client.GetAsync(URL).ConfigureAwait(false);

                return await responseObj.Content.ReadAsStringAsync();
            }
        }

        /// <summary>
        /// Makes at most two GET attempts to ServerURL with '?status=1' appended and a 3-second
        /// timeout; the first attempt that returns a body ends the loop. The server counts as
        /// available only when that body contains '!OK!'.
        /// </summary>
        public bool IsPricingServerAvailable(string ServerURL)
        {
            string RespSt = "";

            for (int MainIter = 1; MainIter <= 2; MainIter++)
            {
                try
                {
                    // .Result blocks the calling thread and wraps failures in AggregateException.
                    // The bare catch absorbs it, so a timeout or refused connection just leads to
                    // the second attempt.
                    RespSt = HTTPGet(ServerURL + "?status=1", 3).Result;
                }
                catch
                {
                    RespSt = "";
                    continue;
                }

                break;
            }

            // After two failed attempts RespSt is empty, so this returns false.
            return RespSt.IndexOf("!OK!") >= 0;
        }
    }
}
