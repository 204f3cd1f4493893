using System.Collections.Generic;
using System.Configuration;
using System.Web.Script.Serialization;

namespace RALTEVIO
{
    /// <summary>
    /// Sends a file with a message body and an info JSON to the vendor's upload service as one
    /// multipart form; the "type" field tells the service what kind of upload it is. The service
    /// answers "!OK!" when it accepted the upload, and to a status probe when it is up.
    /// </summary>
    public class Ordering
    {
        private string UploadURL = ConfigurationManager.AppSettings["UploadUrl"] ?? "https://upload.example/upload/";

        public bool PlaceOrder(string fileName, string body, string infoJson) { return Upload("order", fileName, body, infoJson); }

        public bool SendTechSupport(string fileName, string body, string infoJson) { return Upload("techsupport", fileName, body, infoJson); }

        public bool SendFeedback(string fileName, string body, string infoJson) { return Upload("feedback", fileName, body, infoJson); }

        public bool SendCrashReport(string fileName, string body, string infoJson) { return Upload("crashreport", fileName, body, infoJson); }

        public bool SendError(string fileName, string body, string infoJson) { return Upload("error", fileName, body, infoJson); }

        public bool TestConnection()
        {
            return CYREDEX.WebUtils.httpRequest(UploadURL + "?status=1").IndexOf("!OK!") >= 0;
        }

        /// <summary>
        /// A missing file or a refused upload gives false: httpRequest returns the error text
        /// instead of the service's answer.
        /// </summary>
        private bool Upload(string type, string fileName, string body, string infoJson)
        {
            var form = new[]
            {
                new Dictionary<string, string> { { "Name", "type" }, { "Value", type } },
                new Dictionary<string, string> { { "Name", "body" }, { "Value", body } },
                new Dictionary<string, string> { { "Name", "info" }, { "Value", infoJson } },
                new Dictionary<string, string> { { "Name", "file" }, { "File", fileName } },
            };
            return CYREDEX.WebUtils.httpRequest(UploadURL, new JavaScriptSerializer().Serialize(form)).IndexOf("!OK!") >= 0;
        }
    }
}
