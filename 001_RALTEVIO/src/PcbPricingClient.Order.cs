/*
 * Places a PCB order by posting board parameters, order fields and an optional Gerber file as
 * multipart form data to the URL in the input's "apiURLOrder" parameter. While the server reports
 * "running", it polls that URL about once a second. Input JSON must hold a "params" object and a
 * "board" object, and both feed JLCPCBBoardData, whose fields SetBoardParamsToRequest copies into
 * the form. Every request goes through GoHTTP, and replies starting with ERROR_MARK become
 * exceptions. The outcome is returned as a serialized JLCPCBOrderResult in jsonResult, while a
 * WaitWindow shows progress until the end.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.IO;
using CYREDEX;
using System.Web.Script.Serialization;
using System.Collections.Specialized;

namespace RALTEVIO
{


	public partial class PcbPricingClient
	{


		/// <summary>
		/// Failures raised inside the main try block are not rethrown; they come back through
		/// jsonResult with Success false and a message.
		/// </summary>
		public void PlaceOrder(string InputData, ref string jsonResult)
		{
			JavaScriptSerializer jSerializer = new JavaScriptSerializer();

			// Clears the shared Request field before this order is built.
			Request = "";

			JLCPCBOrderResult orderResult = new JLCPCBOrderResult();
			WaitWindow showLog = new WaitWindow();
			showLog.SetText("Uploading order data to JLCPCB start...");
			showLog.SetTitle("");
			showLog.Show();

			try
			{

				dynamic inputObj = null;
				try
				{
					// DeserializeObject yields nested string-keyed dictionaries, so later lookups
					// index by key and throw if a key is absent.
					inputObj = jSerializer.DeserializeObject(InputData);
				}
				catch (Exception e)
				{
					throw new Exception("Input JSON error: " + e.Message);
				}

				dynamic par = inputObj["params"];

				string comments = par["comments"];

				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

				JLCPCBBoardData board = new JLCPCBBoardData(inputObj["board"], par);

				NameValueCollection formFields = new NameValueCollection();

				SetBoardParamsToRequest(board, formFields);

				formFields.Add("ponumber", par["ponumber"]);

				// A numeric price of 12.5 becomes "12.50" with the invariant culture, so the
				// decimal separator does not follow the machine's locale.
				formFields.Add("price", String.Format(CultureInfo.InvariantCulture, "{0:0.00}", (double)par["price"]));

				formFields.Add("access_code", "YOUR_ACCESS_CODE");

				formFields.Add("user_name", par["user_name"]);

				formFields.Add("user_pwd", par["user_pwd"]);

				formFields.Add("comments", comments);

				var formContent = new MultipartFormDataContent();

				foreach (string formField in formFields)
					formContent.Add(new StringContent(formFields[formField]), formField);

				string gerberPath = par["gerbers"];

				// An empty or whitespace-only path sends the order without a file part.
				if (gerberPath.Trim() != "")
				{
					FileStream stream = new FileStream(gerberPath, FileMode.Open, FileAccess.Read);
					formContent.Add(new StreamContent(stream), "gerbers", Path.GetFileName(gerberPath));
				}

				string resp = "";
				showLog.Add("Scriupt URL: " + par["apiURLOrder"]);

				try
				{
					// Result blocks until the request completes, and transport exceptions are
					// turned into error text so the checks below handle them like server errors.
					resp = GoHTTP(par["apiURLOrder"], formContent).Result;
				}
				catch (Exception e)
				{
					resp = "***ERROR: Error sending data thru " + par["apiURLOrder"] + ": ";
					if (e.InnerException != null) resp += e.InnerException.Message;
					else resp += e.Message;
				}
				if (resp == string.Empty) throw new Exception("Empty response from server or connection error");

				// Check for error mark: if content started with the error mark then an exception must be thrown
				if (resp.IndexOf(ERROR_MARK) == 0) throw new Exception(resp);


				// If the server is ready to run the script, then the JSON must be passed and result will be rturned

				dynamic response = null;

				try
				{
					response = jSerializer.DeserializeObject(resp);
				}
				catch (Exception e)
				{
					throw new Exception("Invalid server response: JSON error:" + e.Message);
				}

				string status = response["status"];

				string jobid = "";

				// Any first reply other than "running" skips polling and decides the outcome
				// directly.
				if (status == "running")
				{

					showLog.Add("Passed data to the script. Polling for the order data to get uploaded on jlcpcb.com");
					jobid = response["jobid"];

					// we need to poll results
					NameValueCollection pollRequest = new NameValueCollection();

					// Each poll identifies the server-side job only by the returned jobid.
					pollRequest.Add("access_code", "YOUR_ACCESS_CODE");
					pollRequest.Add("jobid", jobid);


					while (true)
					{
						var pollFormContent = new MultipartFormDataContent();

						foreach (string formField in pollRequest)
							pollFormContent.Add(new StringContent(pollRequest[formField]), formField);

						// The one-second sleep paces the polls, and DoEvents lets the wait window
						// repaint between them.
						System.Threading.Thread.Sleep(1000);
						System.Windows.Forms.Application.DoEvents();

						try
						{
							resp = GoHTTP(par["apiURLOrder"], pollFormContent).Result;
						}
						catch (Exception e)
						{
							resp = "***ERROR: Error sending data thru " + par["apiURLOrder"] + ": ";
							if (e.InnerException != null) resp += e.InnerException.Message;
							else resp += e.Message;
						}
						if (resp.IndexOf(ERROR_MARK) == 0) throw new Exception(resp);

						string respBody = "";
						string respInfoMessage = "";

						// Search for info tag and extract the info message if it is there
						int posInfo = resp.IndexOf(END_OF_INFO_TAG);
						// Text after END_OF_INFO_TAG is a progress message for the window, and
						// only the text before it is parsed. For example, a reply of
						// {"status":"running",...} followed by the tag and "Uploading 40%" parses
						// the JSON part and shows "Uploading 40%".
						if (posInfo >= 0)
						{
							respBody = resp.Substring(0, posInfo);
							respInfoMessage = resp.Substring(posInfo + END_OF_INFO_TAG.Length);
							showLog.SetText(respInfoMessage);
						}
						else respBody = resp;

						try
						{
							response = jSerializer.DeserializeObject(respBody);
						}
						catch (Exception e)
						{
							throw new Exception("Invalid server response: JSON error:" + e.Message);
						}

						status = response["status"];

						if (status != "running") break; // break polling

						else
						{
							// Check for timeout

							if (!response.ContainsKey("time_seconds")) throw new Exception("'time_seconds' param is missing from the script response.");

							// Polling ends only on a status other than "running", an exception, or
							// a server-reported time above 180 seconds.
							int timeOut = (int)response["time_seconds"];
							if (timeOut > 180) throw new Exception("Timeout 180 secs reached waiting for placing an order at JLCPCB.COM.");

							showLog.SetTitle("Uploading in progress - " + timeOut + " seconds");
						}

					} // poll request loop

				} // if status is running

				showLog.Add("Uploading finished.");


				// Only "success" counts as a placed order, and any other final status throws with
				// the server's message.
				if (status == "success")
				{
					dynamic stdout = response["stdout"];

					// Get key "message" from the response	
					try
					{

						// Missing message or url keys fall back to default text, so a successful
						// order is still reported as successful.
						orderResult.Message = stdout["message"];


					}
					catch
					{
						orderResult.Message = "Server reports success but failed to get the confirmation message.";
					}

					// Get key "url" from the Response. It will only be in the context if under 'stdout'

					try
					{

						orderResult.Url = stdout["url"];

					}
					catch
					{
						orderResult.Url = "";
					}

				}
				else
				{
					// It is an error result, get the message. If something is wrong with getting the message, do not mind
					try
					{
						orderResult.Message = ": " + response["message"];
					}
					catch
					{
						orderResult.Message = "";
					}

					// The outer catch turns this into a failed result.
					throw new Exception("JLCPCB server returned error" + orderResult.Message);
				}




				orderResult.Success = true;




			}

			catch (CancelProcess e)
			{
				// Cancellation keeps its message unchanged, while other exceptions get a prefix
				// and stack trace.
				orderResult.Success = false;
				orderResult.Message = e.Message;
			}
			catch (Exception e)
			{
				orderResult.Success = false;
				orderResult.Message = "JLCPCB.cs: " + e.Message + "\n\n(Exception in DrasaVo.exe " + e.StackTrace + ")";
			}

			// The result is serialized in every caught outcome before the window is hidden.
			jsonResult = jSerializer.Serialize(orderResult);
			showLog.Hide();
		}

	}

}
