// Stand-in for the IP-information service (CYREDEX.WebUtils.GetUserInfoFromIP and SetAddressByIP,
// settings IpInfoUrl and IpInfoProUrl). GET /ipinfo/json/[address] looks up the address given, or
// else the caller's own address, and answers in the service's JSON format ("status", "country",
// "countryCode", "region", "regionName", "city", "zip", "lat", "lon", "timezone", "query").
// POST /ipinfo/batch takes a JSON array of addresses (strings or {"query": ...}) and answers an
// array of such objects. The stand-in has no world database: it knows the ranges in IpRanges
// (the local machine and the three documentation networks); other addresses answer
// {"status":"fail","message":...} as the service does for addresses it cannot place.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static partial class WebServices
{
    /// <summary>Network, prefix length, then country, countryCode, region, regionName, city, zip, lat, lon, timezone.</summary>
    static readonly string[][] IpRanges =
    {
        new[] { "127.0.0.0", "8", "United States", "US", "CA", "California", "Sacramento", "95814", "38.5816", "-121.4944", "America/Los_Angeles" },
        new[] { "192.0.2.0", "24", "Canada", "CA", "ON", "Ontario", "Toronto", "M5H", "43.6532", "-79.3832", "America/Toronto" },
        new[] { "198.51.100.0", "24", "Germany", "DE", "BE", "Berlin", "Berlin", "10115", "52.52", "13.405", "Europe/Berlin" },
        new[] { "203.0.113.0", "24", "Japan", "JP", "13", "Tokyo", "Tokyo", "100-0001", "35.6762", "139.6503", "Asia/Tokyo" },
    };

    static void Route_ipinfo(HttpListenerContext c)
    {
        var segments = c.Request.Url.AbsolutePath.Trim('/').Split('/');
        string kind = segments.Length > 1 ? segments[1] : "";
        if (c.Request.HttpMethod == "GET" && kind == "json")
        {
            string query = segments.Length > 2 && segments[2] != "" ? Uri.UnescapeDataString(segments[2]) : c.Request.RemoteEndPoint.Address.ToString();
            Reply(c, 200, IpInfo(query).ToString(Formatting.None), "application/json");
        }
        else if (c.Request.HttpMethod == "POST" && kind == "batch")
        {
            JArray queries;
            try { queries = JArray.Parse(ReadBody(c)); }
            catch (JsonException) { Reply(c, 400, "{\"message\":\"invalid JSON\"}", "application/json"); return; }
            var answers = new JArray(queries.Select(q => IpInfo(q.Type == JTokenType.Object ? (string)q["query"] : (string)q)));
            Reply(c, 200, answers.ToString(Formatting.None), "application/json");
        }
        else
            Reply(c, 404, "GET /ipinfo/json/[address] or POST /ipinfo/batch expected");
    }

    static JObject IpInfo(string query)
    {
        IPAddress address;
        if (query == null || !IPAddress.TryParse(query, out address))
            return new JObject { ["status"] = "fail", ["message"] = "invalid query", ["query"] = query ?? "" };
        if (address.IsIPv4MappedToIPv6) address = address.MapToIPv4();

        foreach (var r in IpRanges)
        {
            if (!InRange(address, IPAddress.Parse(r[0]), int.Parse(r[1]))) continue;
            return new JObject
            {
                ["status"] = "success", ["country"] = r[2], ["countryCode"] = r[3], ["region"] = r[4], ["regionName"] = r[5],
                ["city"] = r[6], ["zip"] = r[7], ["lat"] = double.Parse(r[8], System.Globalization.CultureInfo.InvariantCulture),
                ["lon"] = double.Parse(r[9], System.Globalization.CultureInfo.InvariantCulture), ["timezone"] = r[10], ["query"] = address.ToString()
            };
        }
        bool priv = InRange(address, IPAddress.Parse("10.0.0.0"), 8) || InRange(address, IPAddress.Parse("172.16.0.0"), 12) || InRange(address, IPAddress.Parse("192.168.0.0"), 16);
        return new JObject { ["status"] = "fail", ["message"] = priv ? "private range" : "no data for this address", ["query"] = address.ToString() };
    }

    static bool InRange(IPAddress address, IPAddress network, int prefix)
    {
        byte[] a = address.GetAddressBytes(), n = network.GetAddressBytes();
        if (a.Length != n.Length) return false;
        for (int i = 0; i < a.Length && prefix > 0; i++, prefix -= 8)
        {
            int mask = prefix >= 8 ? 0xFF : (0xFF << (8 - prefix)) & 0xFF;
            if ((a[i] & mask) != (n[i] & mask)) return false;
        }
        return true;
    }
}
