// Stand-in for the CRM's contact API (FGLOBAL.WebUtils.OntraportCRM): a form POST to
// /crm/1/Contacts/saveorupdate with the Api-Appid and Api-Key headers creates the contact, or
// updates the one with the same email, in the store <CrmStore> (a JSON array of contacts, each
// with an id and the fields received), and answers {"code":0,"data":{...the contact...}}.
using System;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static partial class WebServices
{
    /// <summary>Where contacts are kept: store/crm/contacts.json beside the program.</summary>
    public static string CrmStore = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "store", "crm", "contacts.json");

    private static readonly object crmLock = new object();

    static void Route_crm(HttpListenerContext c)
    {
        if (c.Request.HttpMethod != "POST" || !c.Request.Url.AbsolutePath.TrimEnd('/').EndsWith("/1/Contacts/saveorupdate", StringComparison.OrdinalIgnoreCase))
        {
            Reply(c, 404, "POST /crm/1/Contacts/saveorupdate expected");
            return;
        }
        if (string.IsNullOrEmpty(c.Request.Headers["Api-Appid"]) || string.IsNullOrEmpty(c.Request.Headers["Api-Key"]))
        {
            Reply(c, 401, "Api-Appid and Api-Key headers required");
            return;
        }
        var fields = ReadForm(c);
        string email = (fields["email"] ?? "").Trim();
        if (email == "")
        {
            Reply(c, 400, "{\"code\":1,\"data\":\"email required\"}", "application/json");
            return;
        }

        JObject contact;
        lock (crmLock)
        {
            var contacts = File.Exists(CrmStore) ? JArray.Parse(File.ReadAllText(CrmStore)) : new JArray();
            contact = contacts.Children<JObject>().FirstOrDefault(o => string.Equals((string)o["email"], email, StringComparison.OrdinalIgnoreCase));
            if (contact == null)
            {
                contact = new JObject { ["id"] = (contacts.Count + 1).ToString() };
                contacts.Add(contact);
            }
            foreach (var key in fields.AllKeys.Where(k => k != "id"))
                contact[key] = fields[key];
            contact["date_modified"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            Directory.CreateDirectory(Path.GetDirectoryName(CrmStore));
            File.WriteAllText(CrmStore, contacts.ToString(Formatting.Indented));
        }
        Reply(c, 200, new JObject { ["code"] = 0, ["data"] = contact }.ToString(Formatting.None), "application/json");
    }
}
