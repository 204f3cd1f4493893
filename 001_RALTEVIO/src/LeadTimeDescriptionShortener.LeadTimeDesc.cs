/*
 * Shortens a lead-time text by turning hour and day words into h and d.
 */
using System;

namespace RALTEVIO
{
    public partial class LeadTimeDescriptionShortener
    {
        public string ShortenLeadTimeDesc(string Desc)
        {
            // Plurals are replaced first because doing "hour" first would turn "3 hours" into "3
            // hs".
            Desc = Desc.Replace("hours", "h");
            Desc = Desc.Replace("days", "d");
            Desc = Desc.Replace("hour", "h");
            Desc = Desc.Replace("day", "d");
            return Desc;
        }
    }
}
