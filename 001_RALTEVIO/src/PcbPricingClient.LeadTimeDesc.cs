/*
 * Abbreviates hour and day words in a lead-time description to h and d.
 */
using System;

namespace RALTEVIO
{
	public partial class PcbPricingClient
	{
		public string ShortenLeadTimeDesc(string Desc)
		{
			// Plurals are replaced first, because replacing "hour" first would turn "hours" into
			// "hs".
			Desc = Desc.Replace("hours", "h");
			Desc = Desc.Replace("days", "d");
			Desc = Desc.Replace("hour", "h");
			Desc = Desc.Replace("day", "d");

			return Desc;
		}
	}
}
