/*
 * Converts a JSON input holding "board" and "params" into a form POST to a pricing server, then
 * turns the server's JSON reply into a serialized result listing price, lead-time and shipping
 * combinations. The request fields are joined into the Request string, which is the key for a
 * result cache; a cache hit returns at once without contacting the server. Primary and alternative
 * server availability is kept in instance flags shared across calls. Failures inside the main try
 * block are recorded as fields on the result object rather than thrown, so the caller reads errors
 * from the returned JSON.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Text;
using System.Collections.Specialized;
using System.Xml.Serialization;
using CYREDEX;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using System.Threading;

namespace RALTEVIO
{
    public partial class PcbPricingClient
    {
        
        public void QueryAndGetPricing(string InputData, ref string jsonResult)        
        {
            /** This function provides a feature translator from COM to the pricing REST API.
                Input:            
                -InputData is a JSON raw string holding the board and the request params.
            */
            
            JavaScriptSerializer ser = new JavaScriptSerializer();

            Cache.DeleteOldItems();            
            
            // Request is an instance field that is rebuilt on every call, because both the cache
            // lookup and the Cache.Add at the end use it as the key.
            Request = "";
            // Declared outside the try block so the attempt count can be stored whatever the
            // outcome; it stays 0 if the method fails before the retry loop.
            int i = 0;

            DateTime start = DateTime.Now;
            // Created before the try block so that every catch below can write its error onto it.
            JLCPCBResult R = new JLCPCBResult();

            try
            {
                dynamic obj;
                try
                {
                    obj = ser.DeserializeObject(InputData);
                }
                catch (Exception ex)
                {
                    // Text after "@foruser" is the user-facing part of a message; the server
                    // stdout handling below uses the same marker.
                    throw new Exception("Input JSON error: " + ex.Message+"@foruser: Internal error.");
                }

                PricingRequest request = new PricingRequest();
                // A missing "params" or "board" key throws from the dictionary lookup, and the
                // general catch records it in R.Error.
                request.InputParams = obj["params"];

                JLCPCBBoardData BOARD = new JLCPCBBoardData(obj["board"], request.InputParams);
                ReadParams(request.InputParams);

                            //request parameters dictionary            
                NameValueCollection parameters = new NameValueCollection();

                // Insertion order matters: AllKeys returns keys in the order they were added, so
                // the cache key changes if this order changes.
                SetBoardParamsToRequest(BOARD, parameters);

                // Decide whether to ask for cache or no cache:
                if (CoorVersion && !ForceUseCache)
                parameters.Add("cache_days", "1");

                // Invariant culture keeps the decimal point fixed, e.g. 1.5 gives "1.5" and 2
                // gives "2.0" even under a comma-decimal culture.
                parameters.Add("consolidation", String.Format(CultureInfo.InvariantCulture, "{0:0.0}", ReadConsolidation(ref request)));
                parameters.Add("jobid", ReadJobId(ref request));

                // Produces a key such as "a=1;b=2;". If a key was added twice, its values appear
                // comma-joined.
                foreach (String key in parameters.AllKeys)
                    Request += key + "=" + parameters[key] + ";";

                /******* Checking if a request has just been made *******/

                // Retrieve old cached result:
                JLCPCBResult retr = Cache.Retrieve(Request);
                if (retr != null)
                {
                    // The flag is set on the cached object itself before it is serialized.
                    retr.FromInternalCache = true;
                    jsonResult = ser.Serialize(retr);
                    return;
                }

                /****** Sending all the PCB params inside the POST**********/

                string result = "";

                string ThepricingURL=apiURL;
                // With no alternative URL there is nothing to fail over to, so probing is skipped
                // and the primary is assumed to be up.
                if(apiURLAlternative==String.Empty)
                {
                    ServersChecked = true;
                    PrimaryServerIsOK = true;
                }
                // Probing happens only until ServersChecked is set below. If both servers are
                // down, the throw skips that line, so the next call probes again.
                if(!ServersChecked)
                {
                    PrimaryServerIsOK = IsPricingServerAvailable(apiURL);
                    
                    if(apiURLAlternative!=String.Empty)
                    {
                        // The secondary is probed only when the primary fails; otherwise
                        // SecondaryServerIsOK keeps its earlier value.
                        if(!PrimaryServerIsOK)
                            SecondaryServerIsOK = IsPricingServerAvailable(apiURLAlternative);
                    }
                }

                if(!PrimaryServerIsOK && SecondaryServerIsOK)
                {
                    ThepricingURL = apiURLAlternative;
                }

                if(!PrimaryServerIsOK && !SecondaryServerIsOK)
                {
                    throw new Exception("The pricing server is undergoing maintenance.");
                }
                
                ServersChecked = true;

                //attempt multi-times
                //request the API (in server)
                if (BOARD.isFlex()) ThepricingURL += "?flex";
                // Two attempts: success breaks with i at 1 or 2, while two failures leave i at 3
                // and result holding the last error.
                for (i = 1; i <= 2; i++)
                {
                    try
                    {
                        using (var wb = new PricingWebClient())
                        {
                            wb.Timeout = 10000;
                            var response = wb.UploadValues(ThepricingURL, "POST", parameters);
                            result = Encoding.UTF8.GetString(response);
                            result = result.Trim();
                        }
                        break;
                    }
                    catch (Exception ex)
                    {
                        // The ERROR_MARK prefix lets the check after the loop tell this text apart
                        // from a real server body.
                        result = ERROR_MARK + ex.Message;
                    }
                }

                /** Result Processing (Creating JLCPCBResult class) **/
                if (result == String.Empty)
                    throw new Exception("Empty response from the pricing server or connection error.");
                // Only a prefix at position 0 counts, so a server body that merely contains the
                // mark elsewhere is parsed normally.
                if (result.IndexOf(ERROR_MARK) == 0)
                    throw new Exception(result);


                dynamic Rparse = null;
                try
                {
                    Rparse = ser.DeserializeObject(result);
                }
                catch (Exception ex)
                {
                    throw new Exception("JSON error:" + ex.Message + " for server response: " + result + "@foruser: The pricing server is undergoing maintenance.");
                }
                string status = (string)Rparse["status"];
                // A "running" status is not an error. The job id goes into R.WebJobID so the
                // caller can see the result is pending.
                if (status.Trim() == "running")
                {
                    int sec = 0;
                    try
                    {
                        // If time_seconds is absent or not an int, the cast fails, sec stays 0 and
                        // the result is reported as pending.
                        sec = (int)Rparse?["time_seconds"];
                    }
                    catch
                    {
                    }

                    if (sec > 30)
                        throw new Exception("Timeout reached waiting for the server to finish price calculation. @foruser: The pricing server is undergoing maintenance.");

                    throw new JLCPCBPendingResultException(Rparse?["jobid"]);

                }
                // A nonzero returnCode means the server failed. Its stdout is cut to 1023
                // characters and then classified as incompatible, carrying its own user text, or
                // receiving the generic maintenance text.
                int returncode = (int)Rparse["returnCode"];
                if (returncode != 0)
                {
                    string stdout = "";
                    try
                    {
                        stdout = (string)Rparse["stdout"];
                    }
                    catch
                    {
                    }

                    if (stdout.Length > 1023)
                        stdout = stdout.Substring(0, 1023);

                    // Incompatibility sets R.Incompat rather than R.Error, which leaves Error
                    // empty so the result is cached.
                    if (stdout.IndexOf(INCOMPAT_TAG) >= 0)
                        throw new JLCPCBIncompatException(stdout);

                    if (stdout.IndexOf("@foruser") >= 0)
                        throw new Exception("Server error: " + stdout);

                    throw new Exception("Server error: " + stdout + 
                    "@foruser: The pricing server is undergoing maintenance.");
                }

                var combos = R.Combos;
                var stdoutObj = Rparse["stdout"];
                var pcbPriceTable = stdoutObj["pcbPriceTable"];

                R.Notes = stdoutObj.ContainsKey("Notes") ? stdoutObj["Notes"] : "";
                // Each price row is paired with each shipping option, e.g. 3 rows and 2 options
                // give 6 combos, less the rows skipped below.
                foreach (var priceTime in pcbPriceTable)
                {
                    //decode lead time
                    string buildTime = priceTime["buildTime"];
                    double fabLeadTimeDays;int priceOptionType; 
                    DecodeLeadTimeInDays(buildTime,BOARD.DecreaseLeadTime_days,out fabLeadTimeDays,out priceOptionType);
                    
                    // Lead times that decode to the extra-urgent option produce no options.
                    if(priceOptionType==optionExtraUrgent)continue;
                    
                    //decode shipping options
                    foreach (var shipoptions in stdoutObj["shipoptions"])
                    {
                        PriceTimeCombo p = new PriceTimeCombo();
                        p.ShipTotal = (double)shipoptions["shipConsolodated"];
                        p.ShipTotalNonConsolidated = (double)shipoptions["shipTotal"];
                        p.ShipConsolidation = (double)shipoptions["consolodation"];
                        p.ShipDays = (double)shipoptions["shipDays"]["use"];
                        p.Desc = ShortenLeadTimeDesc(buildTime + " " + shipoptions["shipper"]);
                        p.apifailure = (bool)Rparse["apierror"];

                        // Extra days are added after decoding, and a total of zero or below is
                        // raised to 1, e.g. 0 decoded days plus 0 extra gives 1.
                        p.FabLeadTime = fabLeadTimeDays + ReadExtraDays(ref request);
                        p.ShipOptionID = (int)shipoptions["comboid"];
                        if (p.FabLeadTime <= 0)
                            p.FabLeadTime = 1; // In case fab days == 0
                        
                        p.FabCost = (double)priceTime["total"];
                        p.RawFabCost = p.FabCost;
                        p.Prototype = (int)priceTime["prototype"];
                        p.AccumulationDays = (int)priceTime["accumulation_days"];
                        p.Quantity = (int)priceTime["quantity"];
                        combos.Add(p);
                    }
                }
            }
            catch (JLCPCBPendingResultException ex)
            {
                R.Error = "Pending calculation result";
                R.PendingResult = true;
                R.WebJobID = ex.job_id;
            }
            catch (JLCPCBOptionNotAvailableException ex)
            {
                R.Error = ex.Message + " #unavailable";
                R.UnavailableOption = 1;
            }
            catch (JLCPCBIncompatException ex)
            {
                R.Incompat = ex.Message;
                if (R.Incompat.IndexOf(INCOMPAT_TAG) < 0)
                    R.Incompat += " #incompatible";
            }
            catch (Exception ex)
            {
                R.Error = ex.Message;
            }
            R.AttemptsToConnect = i;
            TimeSpan delta = DateTime.Now - start;
            // Whole seconds are rounded down, e.g. 2.9 s elapsed gives 2.
            R.Time_sec = (int)Math.Floor(delta.TotalSeconds);
            // Successful, incompatible (their Error is empty) and "unavailable" results are cached.
            // Pending and error results are not cached, so the next identical request contacts the
            // server again.
            if (R.Error == String.Empty || R.UnavailableOption > 0)
                Cache.Add(Request, R);
            jsonResult = ser.Serialize(R);
        }
    }
}
