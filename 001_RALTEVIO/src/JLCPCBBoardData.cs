/*
 * Reads entries from the Board lookup and turns them into the text values a board quotation
 * expects. Integer fields are cast and printed as they are, and routing codes map to one of three
 * panel labels. Thickness, trace gap and hole size are snapped to allowed values through the
 * Possible* lists and formatted with the invariant culture. Panel counts are reported only for two
 * routing codes and are "1" otherwise.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Forms;
using DateTime = System.DateTime;
using CYREDEX;
using System.Security.Cryptography;
using FGLOBAL;


namespace RALTEVIO
{
    public partial class PcbPricingClient
    {
		public partial class JLCPCBBoardData
		{
			public string getExposedCopperAreaPercent()
			{
				return ((int)Board["exposed_copper_area_percent"]).ToString();
			}

			public string getQuantity()
			{
				return ((int)Board["quantity"]).ToString();
			}


			public bool isFlex()
			{
				return ((int)Board["material"]) == MATERIAL_TYPE_FLEX_idnum;
			}


			public string getMaterial()
			{
				return TranslateMaterial((int)Board["material"]);
			}

			/// <summary>
			/// Drops trailing zeros after the point but stops once one digit remains after it, so
			/// "1.600" becomes "1.6" and "2.000" becomes "2.0". Strings without a point are only
			/// trimmed.
			/// </summary>
			private string SupressTrailingZeros(string str)
			{
				str = str.Trim();
				if (str.IndexOf(".") < 0) return str;

				while (str.Length > 2)
				{
					char c1 = str[str.Length - 1];
					char c2 = str[str.Length - 2];

					if (c2 == ('.')) break;

					if (c1 == '0') str = str.Remove(str.Length - 1);

					if (c1 != '0') break;
				}

				return str;
			}

			public string getMaterialThickness_MM()
			{
				double d = (double)Board["thickness"];

				double d2 = PossibleThicknesses.GetEqual(d, 0.0001);
				// A NaN from GetEqual is treated as no listed thickness within 0.0001, and the
				// board is rejected with JLCPCBIncompatException.
				if (double.IsNaN(d2))
					throw new JLCPCBIncompatException($"@foruser: Instant quotation is not available for the board thickness {d:0.000} mm.");

				string str = string.Format(CultureInfo.InvariantCulture, "{0:0.000}", d2);
				return SupressTrailingZeros(str);
			}



			public string getProjectsPerBoard()
			{
				return ((int)Board["projects_number"]).ToString();
			}


			public string getRouting()
			{
				int i = (int)Board["routing"];
				if ((i == TYPE_OF_ROUTING_V_SCORING_idnum) || (i == TYPE_OF_ROUTING_CUST_V_SCORING_idnum)) return "Panelized with V-Scores";
				else if ((i == TYPE_OF_ROUTING_TAB_ROUTING_idnum) || (i == TYPE_OF_ROUTING_CUST_TAB_ROUTING_idnum)) return "Panelized with Tabs";
				else return "Individual Boards";
			}

			bool IsPanelByPad2Pad()
			{
				int i = (int)Board["routing"];
				// The custom V-score and tab codes are left out here, so they report a 1×1 panel
				// even though getRouting still labels them panelized.
				return (i == TYPE_OF_ROUTING_V_SCORING_idnum) || (i == TYPE_OF_ROUTING_TAB_ROUTING_idnum);
			}

			public string getPanelSizeX()
			{
				return !IsPanelByPad2Pad() ? "1" : ((int)Board["panelX"]).ToString();
			}
			public string getPanelSizeY()
			{
				return !IsPanelByPad2Pad() ? "1" : ((int)Board["panelY"]).ToString();
			}
			public string getMinTraceGap_Mil()
			{
				double d = (double)Board["min_trace_gap"];
				// Rounded to whole mil before GetLE picks the allowed value, and printed with no
				// decimals.
				double d2 = Math.Round(native.to_mil(d));
				double d3 = PossibleMinTraceGap.GetLE(d2);
				return string.Format(CultureInfo.InvariantCulture, "{0:0}", d3);
			}

			public string getMinHole_MM()
			{
				double d = (double)Board["min_hole"];
				double d2 = native.to_mm(d);
				double d3 = PossibleMinHole.GetLE(d2);
				// "0.0#" prints one or two decimals, e.g. 0.3 gives "0.3" and 0.25 gives "0.25".
				return string.Format(CultureInfo.InvariantCulture, "{0:0.0#}", d3);
			}
		}
    }
}
