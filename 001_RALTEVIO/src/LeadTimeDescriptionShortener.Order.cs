/*
 * Uploads a board order to a remote script as a multipart HTTP post and reports the outcome as
 * JSON through a ref string. PlaceOrder parses the input JSON and lets CYREDEX.DormeNexOrder.Go
 * confirm the order and edit its comments and panel notes. It then builds form fields from the
 * board through SetBoardParamsToRequest, adds the order parameters, optionally attaches a gerber
 * file and posts everything through GoHTTP. A "running" reply switches to polling the same URL
 * with the returned job id until a final status arrives. Success, cancellation and errors are all
 * caught and end as a serialized DormeNexOrderResult in jsonResult.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using System.IO;
using System.IO.Ports;
using System.Collections.Specialized;
using Microsoft.Win32;
using System.Net.Http;
using System.Threading;
using System.Windows.Forms;

namespace RALTEVIO
{
    public partial class LeadTimeDescriptionShortener
    {
        /// <summary>
        /// InputData must hold a "board" object and a "params" object with comments, panelnotes,
        /// ponumber, price, user_name, user_pwd, gerbers and apiURLOrder; when this returns,
        /// jsonResult holds the serialized Success, Message and Url.
        /// </summary>
        public void PlaceOrder(string InputData, ref string jsonResult)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Clears the class-level Request member at the start of each order.
            Request = "";
            DormeNexOrderResult Result = new DormeNexOrderResult();
            CYREDEX.WaitWindow waitWindow = new CYREDEX.WaitWindow();
            waitWindow.SetText("Uploading order data to DormeNex start...");
            waitWindow.SetText("Uploading order data to DormeNex start...");
            waitWindow.SetTitle("");
            waitWindow.Show();
            try
            {
                dynamic input;
                // Parse failures are rethrown with an "Input JSON error" prefix so they are
                // reported as bad input rather than as a server fault.
                try //to deserialize input JSON
                {
                    input = serializer.DeserializeObject(InputData);
                }
                catch (Exception e)
                {
                    throw new Exception("Input JSON error: " + e.Message);
                }

                string comments = input["params"]["comments"];
                string panelnotes = input["params"]["panelnotes"];

                // Go may rewrite comments and panelnotes through the ref arguments before they are
                // sent; a false return becomes CancelProcess, which the outer handler reports
                // without a stack trace.
                if (!CYREDEX.DormeNexOrder.Go(input["params"], ref comments, ref panelnotes))
                    throw new CancelProcess("Order data upload has been cancelled.");

                Cursor.Current = Cursors.WaitCursor;

                DormeNexBoardData board2order = new DormeNexBoardData(input["board"], input["params"]);
                NameValueCollection values = new NameValueCollection();

                SetBoardParamsToRequest(board2order, values);

                values.Add("ponumber", input["params"]["ponumber"]);
                // Formats the price with two decimals and a '.' separator whatever the user's
                // locale, so 12.5 is sent as "12.50".
                values.Add("price", string.Format(CultureInfo.InvariantCulture, "{0:0.00}", (double)input["params"]["price"]));
                values.Add("access_code", "<ACCESS_CODE>");
                values.Add("user_name",input["params"]["user_name"]);
                values.Add("user_pwd", input["params"]["user_pwd"]);

                values.Add("comments", comments);
                values.Add("panelnotes", panelnotes);

                var requestContent = new MultipartFormDataContent();
                // Each collected field becomes one string part of the form, named by its key.
                foreach (string k in values)
                {
                    requestContent.Add(new StringContent(values[k]), k);
                }
                string gerbers = input["params"]["gerbers"];
                // An empty or whitespace-only path means no file is attached; otherwise the file
                // is streamed as part "gerbers", with only its file name as the upload name.
                if (gerbers.Trim() != "")
                {
                    System.IO.FileStream fs = new System.IO.FileStream(gerbers, FileMode.Open, FileAccess.Read);
                    requestContent.Add(new StreamContent(fs), "gerbers", Path.GetFileName(gerbers));
                }

                string Outp = "";
                waitWindow.Add("Script URL: " + input["params"]["apiURLOrder"]);
                try
                {
                    // Reading .Result blocks until the request finishes; the catch records the
                    // inner exception's message when there is one, because a failed task wraps the
                    // real cause.
                    Outp = GoHTTP(input["params"]["apiURLOrder"], requestContent).Result;
                }
                catch (Exception e)
                {
                    Outp = "***ERROR: Error sending data thru " + input["params"]["apiURLOrder"] + ": ";
                    if (e.InnerException != null)
                        Outp += e.InnerException.Message;
                    else
                        Outp += e.Message;
                }

                // An empty reply is treated as a failure before any attempt to parse it as JSON.
                if (Outp == string.Empty)
                    throw new Exception("Empty response from server or connection error");

                // A reply that starts with ERROR_MARK is raised with its own text as the message.
                if (Outp.IndexOf(ERROR_MARK) == 0)
                    throw new Exception(Outp);

                dynamic output = null;
                try
                {
                    output = serializer.DeserializeObject(Outp);
                }
                catch (Exception e)
                {
                    throw new Exception("Invalid server response: JSON error:" + e.Message);
                }

                string status = output["status"];
                string jobid = "";

                // "running" means the script carries on in the background; any other status skips
                // polling and goes straight to the success/error handling below.
                if (status == "running")  //async mode (thru separate HTTP request/response)
                {
                    waitWindow.Add("Passed data to the script. Polling for the order data to get uploaded on jlcpcb.com");
                    waitWindow.Add(Outp);
                    jobid = (string)output["jobid"];

                    // Poll requests carry only the access code and the job id from the first
                    // reply.
                    NameValueCollection reqvalues = new NameValueCollection();
                    reqvalues.Add("access_code", "<ACCESS_CODE>");
                    reqvalues.Add("jobid", jobid);

                    while (true)    //request and response HTTP sessions looping
                    {
                        var pollContent = new MultipartFormDataContent();
                        foreach (string k in reqvalues)
                        {
                            pollContent.Add(new StringContent(reqvalues[k]), k);
                        }
                        // The one-second pause and DoEvents space out requests and let the wait
                        // window repaint between polls.
                        Thread.Sleep(1000); //don't poll too often
                        Application.DoEvents();
                        try
                        {
                            Outp = GoHTTP(input["params"]["apiURLOrder"], pollContent).Result;
                        }
                        catch (Exception e)
                        {
                            Outp = "***ERROR: Error sending data thru " + input["params"]["apiURLOrder"] + ": ";
                            if (e.InnerException != null)
                                Outp += e.InnerException.Message;
                            else
                                Outp += e.Message;
                        }
                        if (Outp.IndexOf(ERROR_MARK) == 0)
                            throw new Exception(Outp);

                        string inf = "";
                        string dbg = "";
                        // For a reply like "{json}TAGtext", where TAG is END_OF_INFO_TAG, inf gets
                        // "{json}" and dbg gets "text", which replaces the window text; without
                        // the tag the whole reply is parsed as JSON.
                        int tag = Outp.IndexOf(END_OF_INFO_TAG);
                        if (tag >= 0)// communication has info and/or debug info separated by a tag
                        {             // case { info: {messages},..debug text}
                            inf = Outp.Substring(0, tag);             // extract info ..up to END_OF_INFO_TAG
                            dbg = Outp.Substring(tag + END_OF_INFO_TAG.Length);      // extract debug..
                            waitWindow.SetText(dbg);    // show debug info in window (notice replacing exising text)
                        }
                        else    // no debug, just info
                            inf = Outp;

                        try //to deserialize communication info
                        {
                            output = serializer.DeserializeObject(inf);
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Invalid server response: JSON error:" + e.Message);
                        }

                        // Any status other than "running" ends the loop, and the final status is
                        // handled after it.
                        status = output["status"];  //waiting for 'success'/'error' response

                        if (status != "running")
                        {
                            break;  //it's done!! (with 'success'/'error' final status)
                        }
                        else //'running' means still running, show it in window
                        {
                            if (!output.ContainsKey("time_seconds")) 
                                throw new Exception("'time_seconds' param is missing from the script response.");
                            // time_seconds is the elapsed time reported by the server; a value of
                            // 181 or more aborts the wait, while 180 keeps polling.
                            int elapsed = (int)output["time_seconds"];
                            if(elapsed>180)
                                throw new Exception("Timeout 180 secs reached waiting for placing an order at JLCPCB.COM.");
                            waitWindow.SetTitle("Uploading in progress - " + elapsed.ToString() + " seconds");
                        }
                    }
                }

                waitWindow.Add("Uploading finished.");

                // On success the message and url are read from the script's stdout object, and a
                // missing field falls back to a default text or an empty url instead of failing
                // the order.
                if (status == "success")
                {
                    //the script indicates that the order has been succesfully placed

                    dynamic info = output["stdout"];    //that's the script console output
                    //expect info in JSON format {message:"...",url:"..."}


                    try
                    { Result.Message = info["message"]; }
                    catch
                    { Result.Message = "Server reports success but failed to get the confirmation message."; }

                    try
                    { Result.Url = info["url"]; }
                    catch
                    { Result.Url = ""; }
                }
                else
                {

                    //the server/script did not finished the job well,

                    try
                    { Result.Message = ": " + output["message"]; }
                    catch
                    { Result.Message = ""; }

                    // The ": " prefix lets the server message follow the fixed text; if no message
                    // can be read, only the fixed text is thrown.
                    throw new Exception("DormeNex server returned error" + Result.Message);
                }

                // Reached only when the status is "success".
                Result.Success = true;
            }
            catch (CancelProcess e)
            {
                // A cancellation keeps its plain message with no stack trace, unlike the general
                // handler below.
                Result.Success = false;
                Result.Message = e.Message;
            }
            catch (Exception e)
            {
                Result.Success = false;
                // Other failures carry the exception message and stack trace into the result for
                // diagnosis.
                Result.Message = "DormeNex.cs: " + e.Message + " (" + e.StackTrace + ")";
            }
            // Convert result obj to JSON
            jsonResult = serializer.Serialize(Result);
            // The wait window is hidden only after jsonResult has been written.
            waitWindow.Hide();
        }
    }
}
