using System;
using System.Globalization;
using FGLOBAL;

namespace RALTEVIO
{
    public partial class LeadTimeDescriptionShortener
    {
        /// <summary>
        /// Extracts the board data and converts it into the values the factory spreadsheet understands.
        /// </summary>
        public partial class DormeNexBoardData
        {
            /// <summary>
            /// Returns the exposed copper area and converts it into string
            /// </summary>
            /// <returns>The exposed copper area value converted into string format.</returns>
            public string getExposedCopperAreaPercent() { return ((int)Board["exposed_copper_area_percent"]).ToString(); }

            /// <summary>
            /// Returns the number of copies the user ordered.
            /// </summary>
            /// <returns>The number of copies the user ordered in string format.</returns>
            public string getQuantity() { return ((int)Board["quantity"]).ToString(); }

            /// <summary>
            /// Returns a parameter that tells whether the board should be manufactured with flex.
            /// </summary>
            /// <returns>True if the user selected flex, false - otherwise.</returns>
            public bool isFlex() { return (int)Board["material"] == MATERIAL_TYPE_FLEX_idnum; }

            /// <summary>
            /// Returns the board material in the format understandable for the factory spreadsheet.
            /// </summary>
            /// <returns>The board material string.</returns>
            public string getMaterial() { return TranslateMaterial((int)Board["material"]); }

            /// <summary>
            /// Trims the zeros after the decimal point but always keeps one digit after it, e.g.
            /// "1.500" becomes "1.5" and "2.000" becomes "2.0".
            /// </summary>
            private string SupressTrailingZeros(string str)
            {
                str = str.Trim();
                // A value with no decimal point has no fractional zeros to trim, so it is returned
                // as it is.
                if (str.IndexOf(".") < 0)
                    return str;
                while (str.Length > 2)
                {
                    var last = str[str.Length - 1];
                    var secondLast = str[str.Length - 2];
                    // Stops when the digit to remove is the only one after the point, or once a
                    // non-zero digit is last.
                    if (secondLast == '.' || last != '0')
                        break;
                    if (last == '0')
                        str = str.Remove(str.Length - 1);
                }
                return str;
            }

            /// <summary>
            /// Finds the board thickness value in the possible thicknesses list that is equal (within tolerance) to 
            /// the material thickness and converts the number into the string format.
            /// </summary>
            /// <returns>The matching material thickness converted into string format.</returns>
            public string getMaterialThickness_MM()
            {
                double materialThickness = (double)Board["thickness"];
                // Thickness must match an allowed value within 1e-4 mm; NaN means none matched.
                double finalSz = PossibleThicknesses.GetEqual(materialThickness, 1e-4);
                // The board is rejected rather than rounded to a neighbouring thickness, since
                // thickness must be one of the factory's exact options.
                if (double.IsNaN(finalSz))
                    throw new DormeNexIncompatException(string.Format("@foruser: Instant quotation is not available for the board thickness {0:0.000} mm.", materialThickness));
                // Three decimals before trimming, so 1.6 becomes "1.600" and then "1.6".
                string msz = string.Format(CultureInfo.InvariantCulture, "{0:0.000}", finalSz);
                return SupressTrailingZeros(msz);
            }

            /// <summary>
            /// Returns the number of projects on the board.
            /// </summary>
            /// <returns>The number of projects on the board in string format.</returns>
            public string getProjectsPerBoard() { return ((int)Board["projects_number"]).ToString(); }

            /// <summary>
            /// Returns the routing string the factory spreadsheet natively understands.
            /// </summary>
            /// <returns>The routing string.</returns>
            public string getRouting()
            {
                int routing = (int)Board["routing"];
                // Routing 1 and 4 both map to V-scores and 2 and 5 to tabs; every other value,
                // including unknown ones, means individual boards.
                if (routing == TYPE_OF_ROUTING_V_SCORING_idnum || routing == TYPE_OF_ROUTING_CUST_V_SCORING_idnum) return "Panelized with V-Scores";
                else if (routing == TYPE_OF_ROUTING_TAB_ROUTING_idnum || routing == TYPE_OF_ROUTING_CUST_TAB_ROUTING_idnum) return "Panelized with Tabs";
                else return "Individual Boards";
            }

            private bool IsPanelByPad2Pad()
            {
                int routing = (int)Board["routing"];
                // Only routing 1 and 2 count here, so panels of kind 4 and 5 are described as
                // panelized but get a 1 x 1 panel size.
                if (routing == TYPE_OF_ROUTING_V_SCORING_idnum || routing == TYPE_OF_ROUTING_TAB_ROUTING_idnum) 
                    return true;
                else
                    return false;
            }
            /// <summary>
            /// Returns the board panel X dimension.
            /// </summary>
            /// <returns>The board panel X dimension in string format.</returns>
            public string getPanelSizeX()
            {
                // Boards not panelized this way are sent as a single-board panel, and panelX is
                // not read.
                if (!IsPanelByPad2Pad())
                    return "1";
                return ((int)Board["panelX"]).ToString();
            }

            /// <summary>
            /// Returns the board panel Y dimension.
            /// </summary>
            /// <returns>The board panel Y dimension in string format.</returns>
            public string getPanelSizeY()
            {
                // Same rule as the X dimension, so X and Y are always both "1" or both read from
                // the board.
                if (!IsPanelByPad2Pad())
                    return "1";
                return ((int)Board["panelY"]).ToString();
            }

            /// <summary>
            /// Finds the largest minimal trace gap value in the possible gaps list that is less than or equal to 
            /// the user's min trace gap and converts the number into the string format.
            /// The trace gap is converted to mil and rounded first.
            /// </summary>
            /// <returns>The minimal trace gap matching the factory format converted into a string.</returns>
            public string getMinTraceGap_Mil()
            {
                double td = (double)Board["min_trace_gap"];
                // Rounding happens before the lookup, so 4.6 mil becomes 5 and may match a 5 mil
                // option, while 4.4 mil rounds down to 4.
                double tdMill = Math.Round(native.to_mil(td));
                double closest = PossibleMinTraceGap.GetLE(tdMill);
                // Whole mils only; any fractional part of the chosen option is rounded away.
                return string.Format(CultureInfo.InvariantCulture, "{0:0}", closest);
            }

            /// <summary>
            /// Finds the largest minimal hole diameter value in the possible holes list that is less than or equal to 
            /// the user's min hole and converts the number into the string format.
            /// </summary>
            /// <returns>The minimal hole diameter matching the factory format converted into string.</returns>
            public string getMinHole_MM()
            {
                double hl = (double)Board["min_hole"];
                // Unlike the trace gap, the hole is not rounded before the lookup, so only options
                // at or below the exact size qualify.
                double mmHole = native.to_mm(hl);
                double closest = PossibleMinHole.GetLE(mmHole);
                // Prints at least one and at most two decimals, e.g. 0.3 as "0.3" and 0.25 as
                // "0.25".
                return string.Format(CultureInfo.InvariantCulture, "{0:0.0#}", closest);
            }

        }



    }
}
