/*
 * Loads pricing settings from a Google Sheets spreadsheet and stores them in a local options file,
 * which is passed through EncryptDecrypt with the same key on write and on read. The constructor
 * deserializes the access options JSON, Connect builds a read-only Sheets client, and GetSettings
 * reads the misc, assembly and PCB cell ranges in that order into one SSSettings. Each value is
 * found by matching a label cell against a case-insensitive regex and taking the cell to its
 * right. Promo codes come from a multi-column block that starts at their label.
 * UpdateSSOptionsFile chains these steps and writes the result, and GetSSOptionsFileContent reads
 * it back.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Sheets.v4;
using Google.Apis.Sheets.v4.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace RALTEVIO
{
    /// <summary>
    /// Fields are filled by name from the JSON given to the GoogleSheet constructor, and absent
    /// properties keep their empty defaults. The three cells_range_ values are the range strings
    /// passed to the Values.Get requests in GetSettings.
    /// </summary>
    public class GoogleSSAccessOptions
    {
        public string service_account_key = "";
        public string service_account_email = "";
        public string spreadsheet_id = "";
        public string cells_range_asm = "";
        public string cells_range_pcb = "";
        public string cells_range_misc = "";
    }

    public class GoogleSheet
    {
        /// <summary>
        /// Used both when writing the options file and when reading it back, so a file can only be
        /// read with the value it was written with.
        /// </summary>
        const int ENC_KEY = 25571;

        private GoogleSSAccessOptions AccessOptions = null;

        /// <summary>
        /// The culture call comes before any parsing. double.TryParse in GetSSDoubleParam and in
        /// the promo code parser reads numbers with the thread's current culture.
        /// </summary>
        public GoogleSheet(string jsonParams)
        {
            AccessOptions = JsonConvert.DeserializeObject<GoogleSSAccessOptions>(jsonParams);
            FGLOBAL.MiscUtils.SetUSACulture();
        }

        /// <summary>
        /// On a read failure, returns false with json set to "***ERROR: " plus the exception
        /// message. Otherwise returns true with the transformed file text.
        /// </summary>
        public static bool GetSSOptionsFileContent(string Path, ref string json )
        {
            json = "";
            try
            {
                string ct = File.ReadAllText(Path);
                json = CYREDEX.StrUtils.EncryptDecrypt(ct, ENC_KEY);
            }
            catch (System.Exception ex)
            {
                json = "***ERROR: " + ex.Message;
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Connects and reads all three ranges, then overwrites the file at Path only when the
        /// sheet's Allow Update flag is nonzero. Result stays empty on success, and also when the
        /// flag is zero and nothing is written. Any exception from connecting, reading or writing
        /// leaves only its message in Result.
        /// </summary>
        public static void UpdateSSOptionsFile(string Path, string jsonParams, ref string Result)
        {
            Result = "";

            try
            {
                GoogleSheet acc = new GoogleSheet(jsonParams);
                SheetsService ss = acc.Connect();
                SSSettings ssSettings = acc.GetSettings(ss);

                if (ssSettings.Misc.AllowUpdate)
                {
                    var txt = Newtonsoft.Json.JsonConvert.SerializeObject(ssSettings);
                    txt = CYREDEX.StrUtils.EncryptDecrypt(txt, ENC_KEY);
                    File.WriteAllText(Path, txt);
                }
            }
            catch (System.Exception ex)
            {
                Result = ex.Message;
            }


        }

        /// <summary>
        /// A value cell "2.5" gives 2.5, while "abc" or an empty cell throws with the parameter
        /// name and text. A missing label throws from GetSSParam before any parsing.
        /// </summary>
        public double GetSSDoubleParam(string Name, IList<IList<Object>> values)
        {
            var txt = GetSSParam(Name, values);

            double dres;

            if (!double.TryParse(txt, out dres))
                throw new Exception("Parameter '" + Name + "' has value '" + txt + "' which is not numeric but expected to be so.");

            return dres;

        }

        /// <summary>
        /// Finds the first cell matching Name, then reads a block starting one column to its right.
        /// The label's own row and each later row each give up to ColsNum trimmed cells, padded
        /// with "" to exactly ColsNum. Example with ColsNum 10: the label is in column B, so every
        /// row supplies C through L. A row whose C cell is missing or blank ends the block. Throws
        /// when the label is absent or has no cell to its right.
        /// </summary>
        public List<List<string>> GetMatrix(string Name, IList<IList<Object>> values, int ColsNum)
        {
            List<List<string>> res = new List<List<string>>();

            int col = -1;
            foreach (var row in values)
            {
                // The col < 0 condition stops the label search once the column is fixed, so later
                // rows are read only as data.
                for (int j = 0; j < row.Count && col < 0; j++)
                {
                    string nm = row[j].ToString().Trim();

                    if (System.Text.RegularExpressions.Regex.IsMatch(nm, Name, RegexOptions.IgnoreCase)) {
                        if (j + 1 < row.Count)
                            col = j + 1;
                        else
                            throw new Exception("Parameter '" + Name + "' found but values are missing.");
                    }
                }

                if (col >= 0)
                {
                    // An empty first data cell marks the end, and rows after it are never read
                    // even if they hold values.
                    if (col >= row.Count || row[col].ToString().Trim() == "")
                        break;

                    List<string> one = new List<string>();

                    for (int c = col; c < row.Count; c++)
                    {
                        // Takes at most ColsNum cells; cells beyond them are ignored.
                        if (c - col >= ColsNum)
                            break;

                        one.Add(row[c].ToString().Trim());
                    }

                    // Pads short rows so callers can index every column. The Sheets API leaves out
                    // trailing empty cells of a row.
                    while (one.Count < ColsNum)
                        one.Add("");
                    if (one.Count != ColsNum)
                        throw new Exception("Parameter '" + Name + " - " + ColsNum.ToString() + " params in row expected but " + one.Count.ToString() + " parsed.");
                    res.Add(one);
                }
            }

            if (col < 0)
                throw new Exception("Parameter '" + Name + "' not found.");

            return res;
        }

        /// <summary>
        /// Scans rows top to bottom and cells left to right. Returns the untrimmed text of the cell
        /// right after the first label whose trimmed text matches Name. Regex.IsMatch finds the
        /// pattern anywhere unless it is anchored, so an unanchored name such as
        /// "Assembly\s+Enabled" also matches longer labels, and the first match wins. When there is
        /// no cell after the label, returns "" only if EmptyIsOK and throws otherwise.
        /// </summary>
        public string GetSSParam(string Name, IList<IList<Object>> values, bool EmptyIsOK = false)
        {
            foreach (var row in values)
            {
                for (int j = 0; j < row.Count; j++)
                {
                    string nm = row[j].ToString().Trim();

                    if (System.Text.RegularExpressions.Regex.IsMatch(nm, Name, RegexOptions.IgnoreCase))
                    {
                        if (j + 1 < row.Count)
                            return row[j + 1].ToString();
                        if (EmptyIsOK)
                            return "";
                        throw new Exception("Parameter '" + Name + "' found but value is missing.");
                    }

                }
            }
            throw new Exception("Parameter '" + Name + "' not found.");
        }

        /// <summary>
        /// Each row holds ten columns in a fixed order: code, start date, end date, discount
        /// percent, discount value, max discount, user email, min job cost, min job quantity and
        /// active flag. A row is skipped without error when the code, either date or the flag is
        /// blank, when the flag is 0, or when both discounts are 0. Any other unparsable field
        /// throws. Only codes whose dates include today are added to result.Pcb.Promocodes.
        /// </summary>
        void SetPromocodesFromMatrixOfStrings(List<List<string>> PromoCodesMatrix, ref SSSettings result)
        {
            foreach (List<string> sp in PromoCodesMatrix)
            {
                string Promocode = sp[0].Trim();
                string StartDate = sp[1].Trim();
                string EndDate = sp[2].Trim();
                string DiscountPercent = sp[3].Trim();
                string DiscountValue = sp[4].Trim();
                string MaxDiscount = sp[5].Trim();
                string UserEmail = sp[6].Trim();
                string MinJobCost = sp[7].Trim();
                string MinJobQuantity = sp[8].Trim();
                string Active = sp[9].Trim();
                if (Promocode.Trim() == "")
                    continue;

                if (StartDate == "" || EndDate == "" || Active == "")
                    continue;

                int act;

                // Any nonzero integer counts as active, and text such as "yes" throws.
                if (!int.TryParse(Active, out act))
                    throw new Exception("Failed to parse 'Active' flag value " + Active + " of promocode " + Promocode);

                if (act == 0)
                    continue;

                // Blank numeric fields stay 0. Parsing happens before the date check, so a bad
                // number throws even for a code whose dates have already passed.
                double dp = 0;
                if (DiscountPercent != "")
                    if (!double.TryParse(DiscountPercent, out dp))
                        throw new Exception("Failed to parse discount percent " + DiscountPercent + " of promocode " + Promocode);
                double dv = 0;
                if (DiscountValue != "")
                    if (!double.TryParse(DiscountValue, out dv))
                        throw new Exception("Failed to parse discount value " + DiscountValue + " of promocode " + Promocode);

                double md = 0;
                if (MaxDiscount != "")
                    if (!double.TryParse(MaxDiscount, out md))
                        throw new Exception("Failed to parse max discount value " + MaxDiscount + " of promocode " + Promocode);

                double minjc = 0;
                if (MinJobCost != "")
                    if (!double.TryParse(MinJobCost, out minjc))
                        throw new Exception("Failed to parse min job cost value " + MinJobCost + " of promocode " + Promocode);

                int minjq = 0;
                if (MinJobQuantity != "")
                    if (!int.TryParse(MinJobQuantity, out minjq))
                        throw new Exception("Failed to parse min job quantity " + MinJobQuantity + " of promocode " + Promocode);

                if (dp == 0 && dv == 0)
                    continue;

                DateTime sd;

                // Dates must be month first, then day, then a four-digit year, read with the
                // invariant culture. Any other layout throws.
                if (!DateTime.TryParseExact(StartDate, "M/d/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out sd))
                    throw new Exception("Failed to parse start date " + StartDate + " of promocode " + Promocode);

                DateTime ed;

                if (!DateTime.TryParseExact(EndDate, "M/d/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out ed))
                    throw new Exception("Failed to parse end date " + EndDate + " of promocode " + Promocode);

                // The local date without time is used, and both ends are inclusive. A code
                // starting and ending today is added, while one that ended yesterday is dropped
                // without error.
                DateTime Now = DateTime.Now.Date;

                if (sd <= Now && ed >= Now)
                    result.Pcb.Promocodes.Add(new PROMOCODE() { Promocode = Promocode, DiscountPercent = dp, DiscountValue = dv, MaxDiscount = md, UserEmail = UserEmail, MinJobCost = minjc, MinJobQuantity = minjq });

            }
        }

        /// <summary>
        /// Runs three Values.Get requests on the same spreadsheet, in the order misc, assembly,
        /// PCB. If Allow Update is 0, returns after the misc range with every other field at its
        /// default. Errors raised inside each try are rethrown with the range and spreadsheet id
        /// appended. An exception from Execute itself occurs outside the try and passes through
        /// unchanged.
        /// </summary>
        public SSSettings GetSettings(SheetsService service)
        {
            SSSettings result = new SSSettings();
            
            SpreadsheetsResource.ValuesResource.GetRequest request =
                   service.Spreadsheets.Values.Get(AccessOptions.spreadsheet_id, AccessOptions.cells_range_misc);

            var response = request.Execute();
            var values = response.Values;
            try
            {
                if (values == null)
                    throw new Exception("Error executing request to google API to get cells range");
                if (!(values.Count > 0))
                    throw new Exception("No misc settings data found.");
                // Any nonzero number enables the update. A blank or non-numeric value throws, and
                // UpdateSSOptionsFile reports that message in Result.
                result.Misc.AllowUpdate = GetSSDoubleParam("^Allow\\s+Update\\s+Data\\s*", values) != 0;

                if (!result.Misc.AllowUpdate)   // we've done, nothing more to do
                    return result;

                result.Misc.apiURL = GetSSParam("^DormeNex\\s+API\\s+URL\\s*.?$", values).Trim();
                result.Misc.apiURLAlternative = GetSSParam("^Alternative\\s+DormeNex\\s+API\\s+URL\\s*.?$", values).Trim();
                result.Misc.GenericStartupMessage = GetSSParam("^Generic\\s+Startup\\s+Message\\s*.?$", values, true).Trim();
                result.Misc.JLCPCBAPIURL = GetSSParam("^JLCPCB\\s+API\\s+URL\\s*.?$", values).Trim();
                // Each URL ends in "/" whether or not the sheet value has one, and empty URLs stay
                // empty.
                AddSlashIfMissing(ref result.Misc.apiURL);
                AddSlashIfMissing(ref result.Misc.apiURLAlternative);
                AddSlashIfMissing(ref result.Misc.JLCPCBAPIURL);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + " Cells range:" + AccessOptions.cells_range_misc + ", SS:" + AccessOptions.spreadsheet_id);
            }

            request =
                    service.Spreadsheets.Values.Get(AccessOptions.spreadsheet_id, AccessOptions.cells_range_asm);

            response = request.Execute();
            values = response.Values;
            try
            {
                if (values == null)
                    throw new Exception("Error executing request to google API to get cells range");
                if (!(values.Count > 0))
                    throw new Exception("No asm data found.");

                // A value of 0 sets AssemblyAndPCBAreDoneBySameFab to true, and any other number
                // sets it to false.
                result.Assembly.AssemblyAndPCBAreDoneBySameFab = GetSSDoubleParam("Assembly\\s+Is\\s+Done\\s+Inhouse\\s*.?$", values) == 0;
                result.Assembly.MinMfgDays = GetSSDoubleParam("^Min\\s+Assy\\s+Dys\\s*.?$", values);
                result.Assembly.Markup = GetSSDoubleParam("^Markup$", values);
                result.Assembly.MIN_PITCH_2PINS_mm = GetSSDoubleParam("^Min\\s+2Pin\\s+Pitch\\s+mm\\s*.?$", values);
                result.Assembly.MIN_PITCH_ICS_mm = GetSSDoubleParam("^Min\\s+IC\\s+Pitch\\s+mm\\s*.?$", values);
                result.Assembly.AssemblyEnabled = GetSSDoubleParam("Assembly\\s+Enabled", values) > 0;
                result.Assembly.ForceRFQ = GetSSDoubleParam("^Force\\s+To\\s+Manual\\s+Quote\\s*.?$", values) > 0;
                result.Assembly.AssemblyDisabledReasonText = GetSSParam("Assembly\\s+Disabled\\s+Reason\\s+Text", values);
                // Only this notice may lack a value. Every other assembly parameter is required,
                // and a missing one stops the whole load.
                result.Assembly.AssemblyServicesNotice = GetSSParam("^Assembly\\s+Services\\s+Notice\\s*.?$", values,true).Trim();
                result.Assembly.Parts.ComponentsCostFudgeFactor = GetSSDoubleParam("Components\\s+Cost\\s+Fudge\\s*.?$", values);
                result.Assembly.Parts.ComponentsCostMarkupFactor = GetSSDoubleParam("Components\\s+Cost\\s+Markup\\s*.?$", values);
                result.Assembly.Complexity.PartCountWeight = GetSSDoubleParam("^Part\\s+Count\\s+Weight\\s*.?$", values);
                result.Assembly.Complexity.PartTypeCountWeight = GetSSDoubleParam("^Part\\s+Type\\s+Count\\s+Weight\\s*.?$", values);
                result.Assembly.Complexity.PinCountWeight = GetSSDoubleParam("^Pin\\s+Count\\s+Weight\\s*.?$", values);
                result.Assembly.Complexity.QuantityWeight = GetSSDoubleParam("^PCB\\s+Quantity\\s+Weight\\s*.?$", values);
                result.Assembly.Complexity.Threshold = GetSSDoubleParam("^Complexity\\s+Threshold\\s*.?$", values);
                result.Assembly.DormeNex.UserSuppliedPartsCountThreshould = GetSSDoubleParam("^Force\\s+to\\s+Manual\\s+Quote\\s+When\\s+User\\s+Supplied\\s+Parts\\s+Count\\s+Exceed\\s*.?$", values);
                result.Assembly.DormeNex.ShippingToFabCost = GetSSDoubleParam("Shipping\\s+to\\s+DormeNex\\s+Cost\\s*.?$", values);
                result.Assembly.DormeNex.MinCostTurnKey   = GetSSDoubleParam("DormeNex\\s+TurnKey\\s+Minimum\\s+Cost\\s*.?$", values);
                result.Assembly.DormeNex.MinCostKitted    = GetSSDoubleParam("DormeNex\\s+Kitted\\s+Minimum\\s+Cost\\s*.?$", values);
                result.Assembly.DormeNex.MinCostCombo     = GetSSDoubleParam("DormeNex\\s+Combo\\s+Minimum\\s+Cost\\s*.?$", values);
                result.Assembly.DormeNex.MarkupFactor     = GetSSDoubleParam("^DormeNex\\s+Markup\\s*.?$", values);
                result.Assembly.DormeNex.TypicalMfgDays   = GetSSDoubleParam("DormeNex\\s+Typical\\s+Assy\\s+Dys\\s*.?$", values);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + " Cells range:" + AccessOptions.cells_range_asm + ", SS:" + AccessOptions.spreadsheet_id);
            }


            request =
                   service.Spreadsheets.Values.Get(AccessOptions.spreadsheet_id, AccessOptions.cells_range_pcb);

            response = request.Execute();
            values = response.Values;

            try
            {
                if (values == null)
                    throw new Exception("Error executing request to google API to get cells range");
                if (!(values.Count > 0))
                    throw new Exception("No pcb data found.");
                result.Pcb.OldPriceWeight = GetSSDoubleParam("^Old\\s+DormeNex\\s+Pricing\\s+Weight\\s*.?$", values);
                result.Pcb.GeneralBaseMarkup = GetSSDoubleParam("^General\\s+Base\\s+Markup\\s*.?$", values);
                result.Pcb.DormeNexExpressMarkup = GetSSDoubleParam("^DormeNex\\s+Express\\s+Markup\\s*.?$", values);
                result.Pcb.DormeNexNormalMarkup = GetSSDoubleParam("^DormeNex\\s+Normal\\s+Markup\\s*.?$", values);
                result.Pcb.DormeNexExtraDaysToAddToLeadTime = GetSSDoubleParam("^DormeNex\\s+Extra\\s+Days\\s*.?$", values);
                result.Pcb.JLCPCBExtraDaysToAddToLeadTime = GetSSDoubleParam("^JLCPCB\\s+Extra\\s+Days\\s*.?$", values);
                result.Pcb.DormeNexExpeditedOption = GetSSDoubleParam("^DormeNex\\s+Expedited\\s+Option\\s*.?$", values);
                result.Pcb.DormeNexPrototypeMarkup = GetSSDoubleParam("^DormeNex\\s+Prototype\\s+Markup\\s*.?$", values);
				// Accepts both spellings, "Consolidation" and "Consolodation".
				result.Pcb.Fab1Consolidation = GetSSDoubleParam("^Fabricator\\s+1\\s+Consol(i|o)dation\\s*.?$", values);
                // Ten columns per promo row, in the order SetPromocodesFromMatrixOfStrings reads
                // them.
                SetPromocodesFromMatrixOfStrings(GetMatrix("^Promo\\s+codes\\s*.?$", values, 10), ref result);
                result.Pcb.PrototypeEnabled = GetSSDoubleParam("^Prototype\\s+Enabled\\s*.?$", values);
                // Prototype size and quantity are read only when prototypes are enabled. Otherwise
                // their labels may be missing and the PCBSettings defaults stay.
                if (result.Pcb.PrototypeEnabled > 0)
                {
                    result.Pcb.PrototypeMaxDimension_in = GetSSDoubleParam("^Prototype\\s+Max\\s+Dimension\\s*.?$", values);
                    result.Pcb.PrototypeMaxQuantity = GetSSDoubleParam("^Prototype\\s+Max\\s+Quantity\\s*.?$", values);
                }

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + " Cells range:" + AccessOptions.cells_range_pcb + ", SS:" + AccessOptions.spreadsheet_id);
            }

            return result;
        }

        /// <summary>
        /// Empty input is left as is. Otherwise "a/b" becomes "a/b/", and "a/b/" is unchanged.
        /// </summary>
        void AddSlashIfMissing(ref string Input)
        {
            if (Input == string.Empty)
                return;

            if(Input.Substring(Input.Length-1,1) != "/")
                Input += "/";
        }

        /// <summary>
        /// Builds a service-account credential from the configured email and private key with the
        /// read-only spreadsheets scope, so the returned client can read sheets but not change
        /// them. The constructor must have run first so AccessOptions is set.
        /// </summary>
        public SheetsService Connect( )
        {
            ServiceAccountCredential cred;

            cred = new ServiceAccountCredential(new ServiceAccountCredential.Initializer(AccessOptions.service_account_email)
            {
                Scopes = new[] { SheetsService.Scope.SpreadsheetsReadonly }
            }.FromPrivateKey(AccessOptions.service_account_key));

            return new SheetsService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = cred,
                ApplicationName = "DrasaVo CAD",
            });

        }
    }
}
