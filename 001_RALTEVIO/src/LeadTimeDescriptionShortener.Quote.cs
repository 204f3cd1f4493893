/*
 * Requests a PCB price quote for one board. The JSON input is parsed into board data and
 * parameters and turned into POST fields, and those fields are joined into a signature string that
 * keys an internal result cache. On a cache miss, the method picks a pricing server, posts the
 * fields with up to two attempts and reads the JSON reply as pending, failed, incompatible or a
 * price table. Each price-table row is paired with every shipping option to make a PriceTimeCombo,
 * sometimes with an extra express variant. Failures raised inside the try block are written into
 * the result and serialized into jsonResult rather than thrown.
 */
using System;
using System.Globalization;
using System.Collections.Specialized;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace RALTEVIO
{
    public partial class LeadTimeDescriptionShortener
    {
        /// <summary>
        /// A cache hit returns early, so it skips the attempt count, the timing and the cache
        /// update at the end.
        /// </summary>
        public void QueryAndGetPricing(string InputData, ref string jsonResult)
        {
            JavaScriptSerializer json = new JavaScriptSerializer();
            Cache.DeleteOldItems();
            // Request is kept outside the method and reused at the end as the cache key, so it
            // must be reset here or keys from earlier calls would pile up.
            Request = "";
            // Attempt stays 0 when the method fails before contacting the server, and that 0 is
            // what AttemptsToConnect reports.
            int Attempt = 0;
            DateTime Start = DateTime.Now;
            var PCBResult = new DormeNexResult();
            try
            {
                dynamic deserializedInput = null;
                try
                {
                    deserializedInput = json.DeserializeObject(InputData);
                }
                catch (Exception ex)
                {
                    // Messages here put technical detail before "@foruser:" and a short
                    // user-facing text after it, as the other errors in this method do.
                    throw new Exception("Input JSON error: " + ex.Message + "@foruser: Internal error.");
                }
                var InputParams = deserializedInput["params"];
                PricingInput pricingInput = new PricingInput { InputParams = InputParams };
                var DormeNexBoard = new DormeNexBoardData(deserializedInput["board"], InputParams);
                ReadParams(InputParams);

                NameValueCollection PostArguments = new NameValueCollection();
                SetBoardParamsToRequest(DormeNexBoard, PostArguments);
                // cache_days is added before the signature is built, so it also changes the cache
                // key.
                if (CoorVersion && !ForceUseCache)
                    PostArguments.Add("cache_days", "1");
                // The invariant culture keeps a dot as the decimal separator whatever the thread
                // culture is, so 2 becomes "2.0" in both the POST and the key.
                PostArguments.Add("consolidation", String.Format(CultureInfo.InvariantCulture, "{0:0.0}", ReadConsolidation(ref pricingInput)));
                PostArguments.Add("jobid", ReadJobId(ref pricingInput));

                // Build request signature (for the internal cache)
                foreach (string Key in PostArguments.AllKeys)
                    Request += Key + "=" + PostArguments[Key] + ";";

                // The key lists every POST field in insertion order, ending for example in
                // "consolidation=2.0;jobid=X;", so any differing field gives a separate entry. A
                // hit is returned flagged FromInternalCache without contacting the server.
                var cachedResult = Cache.Retrieve(Request);
                if (cachedResult != null)
                {
                    cachedResult.FromInternalCache = true;
                    jsonResult = json.Serialize(cachedResult);
                    return;
                }
                string serverResponse = "";

                string serverUrl = apiURL;
                // Without an alternative URL no probe is made and the primary is taken as up.
                if (apiURLAlternative == string.Empty)
                {
                    ServersChecked = true;
                    PrimaryServerIsOK = true;
                }
                // Probing happens only while ServersChecked is false. The secondary is probed only
                // after the primary fails. If both are down, the throw below fires before
                // ServersChecked is set, so the next call probes again.
                if (!ServersChecked)
                {
                    PrimaryServerIsOK = IsPricingServerAvailable(apiURL);
                    if (apiURLAlternative != string.Empty && !PrimaryServerIsOK)
                        SecondaryServerIsOK = IsPricingServerAvailable(apiURLAlternative);
                }
                if (!PrimaryServerIsOK && SecondaryServerIsOK)
                    serverUrl = apiURLAlternative;
                if (!PrimaryServerIsOK && !SecondaryServerIsOK)
                    throw new Exception("The pricing server is undergoing maintenance.");
                ServersChecked = true;
                if (DormeNexBoard.isFlex())
                    serverUrl += "?flex";
                // Each failed POST stores ERROR_MARK plus the message, and a later success
                // overwrites it. After two failures Attempt ends at 3, which becomes
                // AttemptsToConnect.
                Attempt = 1;
                do
                {
                    try
                    {
                        using (DormeNexWebClient wc = new DormeNexWebClient())
                        {
                            wc.Timeout = 10000; //10 sec
                            byte[] responsebytes = wc.UploadValues(serverUrl, "POST", PostArguments);
                            serverResponse = Encoding.UTF8.GetString(responsebytes).Trim();
                        }
                        break;
                    }
                    catch (Exception ex)
                    {
                        serverResponse = ERROR_MARK + ex.Message;
                    }
                    Attempt++;
                }
                while (Attempt <= 2);
                if (serverResponse == string.Empty)
                    throw new Exception("Empty response from the pricing server or connection error.");
                // Only a response that starts with ERROR_MARK counts as a transport failure.
                if (serverResponse.IndexOf(ERROR_MARK) == 0)
                    throw new Exception(serverResponse);
                dynamic deserializedServerResponse = null;
                try
                {
                    deserializedServerResponse = json.DeserializeObject(serverResponse);
                }
                catch (Exception ex)
                {
                    throw new Exception("JSON error:" + ex.Message + " for server response: " + serverResponse + "@foruser: The pricing server is undergoing maintenance.");
                }
                string status = (string)deserializedServerResponse["status"];
                // A running job becomes a pending result carrying the server's jobid. It becomes
                // an error instead once time_seconds exceeds 30. If reading time_seconds throws,
                // it stays 0, so the job counts as pending.
                if (status.Trim() == "running")
                {
                    int time_seconds = 0;
                    try
                    {
                        time_seconds = (int)deserializedServerResponse["time_seconds"];
                    }
                    catch { }
                    if (time_seconds > 30) // Assume pricing server unavailable
                        throw new Exception("Timeout reached waiting for the server to finish price calculation. @foruser: The pricing server is undergoing maintenance.");
                    throw new DormeNexPendingResultException(deserializedServerResponse["jobid"]);
                }
                int returnCode = (int)deserializedServerResponse["returnCode"];
                if (returnCode != 0)
                {
                    string stdout = "";
                    try
                    {
                        stdout = (string)deserializedServerResponse["stdout"];
                    }
                    catch
                    {
                    }
                    // If reading stdout throws, it stays empty; it is capped at 1023 characters
                    // before going into any exception.
                    if (stdout.Length > 1023)
                        stdout = stdout.Substring(0, 1023);
                    if (stdout.IndexOf(INCOMPAT_TAG) >= 0)
                        throw new DormeNexIncompatException(stdout);
                    // Server text that already contains @foruser is passed on unchanged; otherwise
                    // a maintenance notice is appended as the user text.
                    if (stdout.IndexOf("@foruser") >= 0)
                        throw new Exception("Server error: " + stdout);
                    throw new Exception("Server error: " + stdout + "@foruser: The pricing server is undergoing maintenance.");
                }
                var pcbPriceTable = deserializedServerResponse["stdout"]["pcbPriceTable"];
                double ExpeditedOption = (double)InputParams["ExpeditedOption"];
                foreach (var Data in pcbPriceTable)
                {
                    string buildTime = (string)Data["buildTime"];
                    double LeadTimeDays;
                    // PriceOptionType is assigned even when decoding fails, and it is still tested
                    // in the express check below.
                    bool GoodBuildTime = DecodeLeadTimeInDays(buildTime, DormeNexBoard.DecreaseLeadTime_days, out LeadTimeDays, out int PriceOptionType);
                    // Build times that decode to the extra-urgent option produce no entries at all.
                    // Undecodable build times are still listed, but marked invalid.
                    if (GoodBuildTime && PriceOptionType == optionExtraUrgent)
                        continue;
                    // Every kept row is paired with every ship option, so 3 rows and 2 options
                    // give 6 combos plus any express variants.
                    var AllShipOptions = deserializedServerResponse["stdout"]["shipoptions"];
                    foreach (var oneShipOption in AllShipOptions)
                    {
                        var oneResult = new PriceTimeCombo();
                        oneResult.ShipTotal = (double)oneShipOption["shipConsolodated"];
                        oneResult.ShipTotalNonConsolidated = (double)oneShipOption["shipTotal"];
                        oneResult.ShipConsolidation = (double)oneShipOption["consolodation"];
                        oneResult.ShipDays = (double)oneShipOption["shipDays"]["use"];
                        oneResult.Desc = ShortenLeadTimeDesc(buildTime + ' ' + oneShipOption["shipper"]);
                        // apierror is read from the whole response, so every combo gets the same
                        // value.
                        oneResult.apifailure = (bool)deserializedServerResponse["apierror"];
                        oneResult.FabLeadTime = LeadTimeDays + ReadExtraDays(ref pricingInput);
                        oneResult.ShipOptionID = (int)oneShipOption["comboid"];
                        // A decoded 2 with ReadExtraDays of -3 gives -1, which is stored as 1.
                        if (oneResult.FabLeadTime <= 0)
                            oneResult.FabLeadTime = 1;
                        // If the total also fails to decode, its reason overwrites this one.
                        if (!GoodBuildTime)
                        {
                            oneResult.IsValid = false;
                            oneResult.InvalidityReason = "buildTime format incorrect: " + Data["buildTime"];
                        }
                        if (!DecodeFabCost(Data["total"], out oneResult.FabCost))
                        {
                            oneResult.IsValid = false;
                            oneResult.InvalidityReason = "total format incorrect: " + Data["total"];
                        }
                        // RawFabCost is the base the express variant prices from. The three
                        // decodes that follow ignore their result and never mark the combo
                        // invalid.
                        oneResult.RawFabCost = oneResult.FabCost;
                        DecodeFabCost(Data["total_raw"], out oneResult.DeclaredFabCost);
                        DecodeFabCost(Data["bank_fee"], out oneResult.BankFee);
                        DecodeFabCost(Data["customs_add_up"], out oneResult.CustomsAddUp);
                        oneResult.Prototype = (int)Data["prototype"];
                        oneResult.AccumulationDays = (int)Data["accumulation_days"];
                        try
                        {
                            oneResult.Quantity = int.Parse((string)Data["quantity"]);
                        }
                        catch
                        {
                            oneResult.Quantity = 0;
                        }
                        try
                        {
                            // The value comes from the response as a whole, so every combo shares
                            // it, or gets 0 if parsing throws.
                            oneResult.QuantitySingleAdjusted = int.Parse((string)deserializedServerResponse["stdout"]["quantitySingleAdjusted"]);
                        }
                        catch
                        {
                            oneResult.QuantitySingleAdjusted = 0;
                        }
                        PCBResult.Combos.Add(oneResult);
                        // An express variant is added only for 24-hour build times, valid
                        // entries, a positive ExpeditedOption and a ship option marked fastest.
                        // For example, a lead time of 5 with ExpeditedOption 2 gives 3, priced at
                        // the raw cost plus ExtraPaymentForExpeditedShipping.
                        if (PriceOptionType == option24Hours && oneResult.IsValid && ExpeditedOption > 0 && oneShipOption["fastest"] > 0)
                        {
                            // Only lead time, quantity, costs, description, type and ship total
                            // are set; every other field keeps its default.
                            var PairCombo = new PriceTimeCombo();
                            PairCombo.FabLeadTime = oneResult.FabLeadTime - ExpeditedOption;
                            PairCombo.Quantity = oneResult.Quantity;
                            PairCombo.RawFabCost = oneResult.RawFabCost;
                            PairCombo.FabCost = oneResult.RawFabCost + ExtraPaymentForExpeditedShipping;
                            PairCombo.Desc = oneResult.Desc + " expd";
                            PairCombo.Type = "Express";
                            PairCombo.ShipTotal = oneResult.ShipTotal;
                            PCBResult.Combos.Add(PairCombo);
                        }
                    }
                }
            }
            catch (DormeNexPendingResultException ex)
            {
                PCBResult.Error = "Pending calculation result";
                PCBResult.PendingResult = true;
                PCBResult.WebJobID = ex.job_id;
            }
            catch (DormeNexOptionNotAvailableException ex)
            {
                // UnavailableOption 1 lets this result be cached despite its error text.
                PCBResult.Error = ex.Message + " #unavailable";
                PCBResult.UnavailableOption = 1;
            }
            catch (DormeNexIncompatException ex)
            {
                PCBResult.Incompat = ex.Message;
                // Incompatibilities found in the server output already contain INCOMPAT_TAG, so
                // the suffix is added only for other sources.
                if (PCBResult.Incompat.IndexOf(INCOMPAT_TAG) < 0)
                    PCBResult.Incompat += " #incompatible";
            }
            catch (Exception ex)
            {
                // This also catches failed casts and missing keys while reading the server reply.
                PCBResult.Error = ex.Message;
            }
            PCBResult.AttemptsToConnect = Attempt;
            var newtimespan = DateTime.Now - Start;
            // Elapsed time is floored, so 9.8 seconds is reported as 9.
            PCBResult.Time_sec = (int)Math.Floor(newtimespan.TotalSeconds);
            // Pending results and other errors skip the cache, so the same request goes to the
            // server again on the next call.
            if (PCBResult.Error == string.Empty || PCBResult.UnavailableOption > 0)
                Cache.Add(Request, PCBResult);
            jsonResult = json.Serialize(PCBResult);
        }
    }
}
