using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;

namespace FGLOBAL
{
    public static class WebUtils
    {
        /// <summary>
        /// Adds a user to the CRM through its contact API (save-or-update: a contact with the same
        /// email is updated, not doubled), with the reason the user was added.
        /// </summary>
        public class OntraportCRM
        {
            private string URL = ConfigurationManager.AppSettings["CrmUrl"] ?? "https://api.ontraport.com/1/Contacts/saveorupdate";
            private Dictionary<string, string> Fields;

            public OntraportCRM(string email, string firstName, string lastName, string company, string country, string phone, string addr1, string addr2, string city, string state, string zip, int reason)
            {
                Fields = new Dictionary<string, string>
                {
                    { "email", email }, { "firstname", firstName }, { "lastname", lastName }, { "company", company },
                    { "country", country }, { "office_phone", phone }, { "address", addr1 }, { "address2", addr2 },
                    { "city", city }, { "state", state }, { "zip", zip },
                    { ConfigurationManager.AppSettings["CrmReasonField"] ?? "reason", reason.ToString() }
                };
            }

            /// <summary>
            /// Returns whether the CRM accepted the contact; a failure is not thrown, since adding
            /// a contact must never stop the caller.
            /// </summary>
            public bool Go()
            {
                try
                {
                    using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                    {
                        client.DefaultRequestHeaders.Add("Api-Appid", ConfigurationManager.AppSettings["CrmAppId"] ?? "");
                        client.DefaultRequestHeaders.Add("Api-Key", ConfigurationManager.AppSettings["CrmApiKey"] ?? "");
                        return client.PostAsync(URL, new FormUrlEncodedContent(Fields)).Result.IsSuccessStatusCode;
                    }
                }
                catch
                {
                    return false;
                }
            }
        }
    }
}
