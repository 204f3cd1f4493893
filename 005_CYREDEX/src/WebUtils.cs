/*
 * Handles the application's outbound web work. It looks up the user's location by public IP and
 * caches country, state and ZIP in the registry. It sends GET and POST requests described by JSON
 * strings, and it opens URLs in a browser. httpRequest is the JSON-driven entry point: it reads
 * options, builds headers and a body, then blocks on httpGET or httpPOST. The request methods
 * report failure by returning a string that starts with "***ERROR: " rather than throwing, so
 * callers must check for that prefix.
 */
using System;
using System.Net;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using System.Dynamic;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Net.Http;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace CYREDEX
{
    public static class WebUtils
    {
        // Find user contry (location) by his IP, if it's not already saved in the registry
        public static void SetAddressByIP(string regkey)
        {
            // Every failure in the lookup, JSON parsing or registry access lands in the catch
            // below, which records a note under Tech instead of throwing.
            try
            {
                string Country = FGLOBAL.RegUtils.GetString(regkey, "UserInfo", "Country", "");
                string State = FGLOBAL.RegUtils.GetString(regkey, "UserInfo", "State", "");
                string ZIP = FGLOBAL.RegUtils.GetString(regkey, "UserInfo", "ZIP", "");

                // The lookup is skipped when a country is stored and either it is not the USA or a
                // ZIP is also stored. For the USA, a missing ZIP forces a fresh lookup even when
                // the country is known. State is not checked.
                if (Country != string.Empty)
                {
                    if (FGLOBAL.MiscUtils.IsUSA(Country))
                    {
                        if (ZIP != string.Empty) return;
                    }
                    else return;
                }

                WebClient client = new WebClient();
                // The URL comes from the IpInfoProUrl app setting when it is set, otherwise from
                // the literal. DownloadString blocks until the body arrives.
                string json = client.DownloadString(System.Configuration.ConfigurationManager.AppSettings["IpInfoProUrl"] ?? "http://pro.ip-api.com/json/?key=YOUR_API_KEY");

                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // For a JSON object this yields a string-keyed dictionary, so reading an absent
                // key below throws and ends in the catch.
                dynamic dataObject = serializer.DeserializeObject(json);
                Country = dataObject["country"];

                // Some sites return the full name of the country, other only their 2-letter code; hence we need to cross-check
                if (FGLOBAL.MiscUtils.IsUSA(Country)) Country = "U.S.A.";

                // The country is saved for any country, in its normalized form, so later runs
                // compare against the same spelling.
                FGLOBAL.RegUtils.SaveString(regkey, "UserInfo", "Country", Country);

                // State and ZIP are written only for the USA; for other countries the stored
                // values are left untouched.
                if (FGLOBAL.MiscUtils.IsUSA(Country))
                {
                    FGLOBAL.RegUtils.SaveString(regkey, "UserInfo", "State", dataObject["region"]);

                    FGLOBAL.RegUtils.SaveString(regkey, "UserInfo", "ZIP", dataObject["zip"]);
                }
            }
            catch
            {
                // The inner try keeps a second registry failure from escaping, so the method as a
                // whole does not throw.
                try { FGLOBAL.RegUtils.SaveString(regkey, "UserInfo", "Tech", "Error getting/setting address info by IP"); } catch { }
            }
        }

        /// <summary>
        /// Returns the raw JSON body of the IP lookup, or a string starting with ***ERROR: . The
        /// URL comes from IpInfoUrl or the literal, and the client lives only for this call with a
        /// five-second timeout.
        /// </summary>
        public static string GetUserInfoFromIP()
        {
            using var client = new HttpClient
            {
                Timeout = TimeSpan.FromSeconds(5)
            };
            try
            {
                // GetAwaiter().GetResult() blocks and rethrows the original exception rather than
                // an AggregateException, so the catch clauses see the real exception type.
                return client.GetStringAsync(System.Configuration.ConfigurationManager.AppSettings["IpInfoUrl"] ?? "http://ip-api.com/json/").GetAwaiter().GetResult();
            }
            catch (WebException ex)
            {
                return "***ERROR: " + ex.Status.ToString() + " " + ex.Message;
            }
            catch (Exception ex)
            {
                return "***ERROR: " + ex.Message;
            }
        }

        /// <summary>
        /// Reads the ProgID chosen for the protocol under HKCU, then the open command of that
        /// ProgID under HKCR. It returns an empty string when the ProgID is empty. Any exception
        /// here propagates to GetDefaultBrowserPath, which turns it into an empty string.
        /// </summary>
        private static string GetDefaultBrowserShellCommand(string asProtocol)
        {
            string shellCommand = "";
            RegistryKey UserChoiceKey = null;
            string regPath = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\" + asProtocol + @"\UserChoice";
            UserChoiceKey = Registry.CurrentUser.OpenSubKey(regPath);
            Object progIdValue = UserChoiceKey.GetValue("ProgID"); // this registry value might exist but contain an empty string
            string progId = progIdValue.ToString();
            UserChoiceKey.Close();
            if (progId != string.Empty)
            {
                string path = progId + @"\shell\open\command";
                RegistryKey pathKey = Registry.ClassesRoot.OpenSubKey(path);
                // GetValue("") reads the key's default value, which holds the command line.
                Object pathKeyValue = pathKey.GetValue("");
                shellCommand = pathKeyValue.ToString();
                pathKey.Close();
            }
            return shellCommand;
        }

        /// <summary>
        /// The search for ".exe" runs on a lower-cased copy, but the substring is cut from the
        /// original, so the returned path keeps its casing.
        /// </summary>
        private static string ExtractExecutable(string asShellCommand)
        {
            string executable = "";
            string shellCommand = asShellCommand.ToLower();
            // shell command expected like "C:\Program Files (x86)\Mozilla Firefox\firefox.exe" -osint -url "%1"
            // or like C:\Program Files (x86)\Google\Chrome\Application\chrome.exe -- "%1"
            int exeIndex = shellCommand.IndexOf(".exe") + 1;
            // Quoted example "C:\b.exe" x: ".exe" is found at 5, so exeIndex is 6. The leading
            // quote then makes startIndex 1 and exeIndex 5, and Substring(1, 8) gives C:\b.exe.
            // Unquoted C:\b.exe x gives exeIndex 5 and Substring(0, 8). When no ".exe" is present,
            // exeIndex is 0 and the result is empty.
            if (exeIndex > 0)
            {
                int startIndex = 0;
                if (shellCommand[0] == '\"')
                {
                    startIndex++;
                    exeIndex--;
                }
                executable = asShellCommand.Substring(startIndex, exeIndex + 3);
            }
            return executable;
        }

        /// <summary>
        /// The https association is tried only when the http ProgID is empty. An exception from the
        /// http lookup escapes before https is tried.
        /// </summary>
        private static string GetDefaultBrowserShellCommand()
        {
            string result = GetDefaultBrowserShellCommand("http");
            if (result == string.Empty)
            {
                // HTTP User Choice not known, so let's also try with the HTTPS setting
                result = GetDefaultBrowserShellCommand("https");
            }

            return result;
        }

        /// <summary>
        /// An empty result means no browser executable was found, and gotoURL falls back to the
        /// shell in that case.
        /// </summary>
        private static string GetDefaultBrowserPath()
        {
            string defaultBrowser = "";
            try
            {
                defaultBrowser = GetDefaultBrowserShellCommand();
                return ExtractExecutable(defaultBrowser);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns Default when Obj is null, the key is missing or the value cannot be cast to T,
        /// so a JSON option of the wrong type is silently ignored. For example, {"Timeout_sec": 5}
        /// yields 5, while an absent key yields the given default.
        /// </summary>
        private static T getParamDef<T>(dynamic Obj, string Name, T Default)
        {
            if (Obj == null) return Default;

            try
            {
                return (T)Obj[Name];
            }
            catch
            {
                return Default;
            }
        }
        
        /// <summary>
        /// Unlike getParamDef, this has no default: a missing key or an uncastable value becomes an
        /// exception naming the attribute, which httpRequest returns as ***ERROR: text.
        /// </summary>
        private static String getParam(dynamic Obj, string Name)
        {
            try
            {
                return (String)Obj[Name];
            }
            catch
            {
                throw new Exception("Required attribute \"" + Name + "\" of type string not found in the json data.");
            }
        }

        /// <summary>
        /// Uses a fresh HttpClient per call and returns the response body. A non-success status or
        /// any exception, including a null URL, becomes an ***ERROR: string, so the returned task
        /// does not fault.
        /// </summary>
        public static async Task<string> httpPOST(string URL, HttpContent form, Tuple<String, String>[] Headers = null, int TimeOut_msec = 10000)
        {
            string result = "";
            HttpResponseMessage responseObj;

            try
            {
                if (URL.ToLower().Trim().IndexOf("https://") == 0)
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                using (var client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromMilliseconds(TimeOut_msec);

                    // With headers, an HttpRequestMessage carries them for this request only;
                    // without headers, PostAsync sends the content directly.
                    if (Headers != null)
                    {
                        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, URL) { Content = form };
                        foreach (Tuple<String, String> Head in Headers)
                        {
                            if (Head.Item1.Trim().ToLower() == "content-type")
                                request.Headers.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(Head.Item2));
                            else
                                request.Headers.Add(Head.Item1, Head.Item2);
                        }
                        responseObj = await client.SendAsync(request).ConfigureAwait(false);
                    }
                    else
                    {
                        responseObj = await client.PostAsync(URL, form).ConfigureAwait(false);
                    }

                    // A non-success status is turned into an exception so the catch produces text
                    // like ***ERROR: 404 NotFound.
                    if (!responseObj.IsSuccessStatusCode) 
                    {
                        int Code = (int)responseObj.StatusCode;
                        throw new Exception(Code.ToString() + " " + responseObj.StatusCode.ToString() + " " + result);
                    }

                    result = await responseObj.Content.ReadAsStringAsync();
                }
            }
            catch (Exception e)
            {
                result = "***ERROR: " + e.Message;
            }

            return result;
        }

        /// <summary>
        /// Follows httpPOST's error-string convention but returns the body whatever the status
        /// code, so an error page comes back as ordinary text. Headers go on DefaultRequestHeaders,
        /// which affects only this call because the client is per call.
        /// </summary>
        public static async Task<string> httpGET(string URL, Tuple<String, String>[] Headers = null, int TimeOut_msec = 10000)
        {
            string result = "";
            try
            {
                if (URL.ToLower().Trim().IndexOf("https://") == 0)
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                using (var client = new HttpClient())
                {
                    if (Headers != null)
                    {
                        foreach (Tuple<String, String> Head in Headers)
                        {
                            if (Head.Item1.Trim().ToLower() == "content-type")
                                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(Head.Item2));
                            else
                                client.DefaultRequestHeaders.Add(Head.Item1, Head.Item2);
                        }
                    }

                    // HttpClient.Timeout must be set before the client sends its first request;
                    // setting it after GetAsync starts would throw.
                    client.Timeout = TimeSpan.FromMilliseconds(TimeOut_msec);

                    var responseObj = await client.GetAsync(URL).ConfigureAwait(false);

                    result = await responseObj.Content.ReadAsStringAsync();
                }
            }
            catch (Exception e)
            {
                result = "***ERROR: " + e.Message;
            }

            return result;
        }

        public static string httpRequest(string URL, string PostData = "", String jsonParameters = "")
        {
            try
            {
                JavaScriptSerializer se = new JavaScriptSerializer();
                // An empty jsonParameters leaves Parameters null, so each option takes its
                // default: multipart/form-data and 30 seconds.
                dynamic Parameters = (jsonParameters == "" ? null : se.DeserializeObject(jsonParameters));

                // Content-Type is set to "" by default; empty string means it's unset, and a default is chosen below
                string ContentType = getParamDef(Parameters, "ContentType", "");
                
                // RawDataContentType is set to "text/plain" by default and can be overwritten; it is used as Content-Type for raw data when Content-Type is unset
                string RawDataContentType = getParamDef(Parameters, "RawDataContentType", "text/plain");
                
                // PostRawData is 0 by default; value > 0 means raw data is posted
                int PostRawData = getParamDef(Parameters, "PostRawData", 0);

                // An explicit ContentType wins; otherwise a positive PostRawData selects
                // RawDataContentType. For example, {"PostRawData":1} gives text/plain, and adding
                // "RawDataContentType":"application/json" gives application/json.
                if (ContentType == "") if (PostRawData > 0) ContentType = RawDataContentType; else ContentType = "multipart/form-data";

                // Multiplied by 1000 for the request methods, so the default of 30 becomes 30000
                // ms.
                int Timeout_sec = getParamDef(Parameters, "Timeout_sec", 30);

                Tuple<String, String>[] HTTPheaders = null;
                if (Parameters != null)
                {
                    dynamic Headers = null;
                    // A missing Headers key leaves HTTPheaders null, meaning no extra headers.
                    // When present, it must be a JSON array of objects with Name and Value
                    // strings, and its length sizes the array.
                    try { Headers = Parameters["Headers"]; }
                    catch { Headers = null; }

                    if (Headers != null)
                    {
                        HTTPheaders = new Tuple<String, String>[Headers.Length];
                        int i = 0;
                        foreach (var Header in Headers)
                        {
                            HTTPheaders[i] = new Tuple<String, String>(getParam(Header, "Name"), getParam(Header, "Value"));
                            i++;
                        }
                    }
                }

                // Empty or whitespace-only PostData selects GET whatever content type was
                // resolved; .Result blocks until the task completes.
                if (PostData.Trim() == "")
                {
                    return httpGET(URL, HTTPheaders, Timeout_sec * 1000).Result;
                }

                HttpContent data = null;
                if (ContentType == "multipart/form-data")
                {
                    // PostData must be a JSON array. An element with a non-empty File key becomes
                    // a file part named by Name, using the file's own name as filename. Any other
                    // element becomes a string part built from Name and Value.
                    dynamic dataObject = se.DeserializeObject(PostData);

                    MultipartFormDataContent form = new MultipartFormDataContent();
                    foreach (dynamic entry in dataObject)
                    {
                        string FileName;
                        // An absent File key throws on the dictionary indexer and counts as an
                        // empty name, so plain fields need no File key.
                        try { FileName = entry["File"]; }
                        catch { FileName = ""; }
                        if (FileName == "")
                        {
                            string Name = getParam(entry, "Name");
                            string Value = getParam(entry, "Value");
                            form.Add(new StringContent(Value), Name);
                        }
                        else
                        {
                            // The file is opened for the upload and closed with the form once it is sent.
                            var fileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read);
                            string Name = getParam(entry, "Name");
                            form.Add(new StreamContent(fileStream), Name, Path.GetFileName(FileName));
                        }
                    }

                    data = form;
                }
                else if (ContentType == "application/x-www-form-urlencoded")
                {
                    dynamic dataObject = se.DeserializeObject(PostData);

                    List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
                    foreach (dynamic entry in dataObject)
                    {
                        string Name = getParam(entry, "Name");
                        string Value = getParam(entry, "Value");

                        form.Add(new KeyValuePair<string, string>(Name, Value));
                    }

                    data = new FormUrlEncodedContent(form);
                }
                else
                {
                    // Any other content type posts PostData unchanged as UTF-8 text with that
                    // media type, which is how raw JSON or text bodies go out.
                    data = new StringContent(PostData, System.Text.Encoding.UTF8, ContentType);
                }

                // The content is disposed only after .Result returns, so file streams in a
                // multipart form stay open for the whole upload.
                using (data) return httpPOST(URL, data, HTTPheaders, Timeout_sec * 1000).Result;
            }
            catch (Exception ex)
            {
                return "***ERROR: " + ex.Message;
            }
        }

        /// <summary>
        /// Tries up to three ways to open URL, each only if the previous one failed: the default
        /// browser executable with the URL as its argument, Process.Start on the URL, and an
        /// explicit shell-execute start. Only the last attempt can throw, and only when
        /// ThrowExceptionIfFailed is true.
        /// </summary>
        public static void gotoURL(String URL, bool ThrowExceptionIfFailed = false)
        {
            bool success = false;

            String browser = GetDefaultBrowserPath();
            if (browser != string.Empty)
            {
                try
                {
                    System.Diagnostics.Process.Start(browser, URL);
                    success = true;
                }
                catch
                {
                    success = false;
                }
            }
            if (!success)
            {
                try
                {
                    System.Diagnostics.Process.Start(URL);
                    success = true;
                }
                catch
                {
                    success = false;
                }
            }
            if (!success)
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process();

                try
                {
                    // UseShellExecute lets the shell hand the URL to its registered handler, since
                    // the URL is not an executable.
                    process.StartInfo.UseShellExecute = true;
                    process.StartInfo.FileName = URL;
                    process.Start();
                }
                catch (Exception e)
                {
                    if (ThrowExceptionIfFailed) throw new Exception("Could not start browser: " + e.Message);
                }
            }
        }
    }
}
