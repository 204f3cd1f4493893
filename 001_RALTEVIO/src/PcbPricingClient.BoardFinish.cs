using System;
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RALTEVIO
{
    public partial class PcbPricingClient
    {

        public partial class JLCPCBBoardData
        {
            /// <summary>
            /// Decoding the solder mask and color.
            /// </summary>
            /// <returns>
            /// If solder mask is present: Return color selected or throws JLCPCBIncompatException if not available.
            /// On No solder mask is always "None".
            /// </returns>
            public string getSolderMaskColor()
            {
                // These casts throw if the stored value is not a boxed int of the same type.
                int mask_present = (int) Board["solder_mask_present"];
                int colorValue = (int) Board["solder_mask_color"];
                string colorTitle = Board["mask_color_title"];

                // Any zero or negative flag means no mask, and the color is then ignored even if
                // it is unmapped.
                if (mask_present <= 0) return "None";

                // An empty string is treated as unmapped, so a map entry must never map to "".
                string combo = SolderMaskColorMap.Get(colorValue);
                if (combo == "") throw new JLCPCBIncompatException($"@foruser: {CYREDEX.StrUtils.Capitalize(colorTitle)} solder mask is not available.");

                return combo;
            }

            /// <summary>
            /// Decoding the silk screen and color.
            /// </summary>
            /// <returns>
            /// If silk screen is present: Return color selected or throws JLCPCBIncompatException if not available.
            /// On No silk screen is always "None".
            /// </returns>
            public string getSilkColor()
            {
                int present = (int) Board["silk_present"];
                int colorValue = (int) Board["silk_color"];
                string colorTitle = Board["silk_color_title"];

                // Same rule as the solder mask: absence wins over any color value.
                if (present <= 0) return "None";

                string combo = SilkColorMap.Get(colorValue);
                if (combo == "") throw new JLCPCBIncompatException($"@foruser: {CYREDEX.StrUtils.Capitalize(colorTitle)} silk screen is not available.");

                return combo;
            }

            /// <summary>
            /// Returns a string representation of the copper weight, adjusting to fit JLCPCB usage.
            /// </summary>
            public string getCopperWeight(double Value)
            {
                // Fraction decides the snap: up to 0.2 keeps the value, up to 0.7 becomes .5,
                // above that rounds up. Example: 1.3 gives "1.5", 1.8 gives "2", 2.1 gives "2".
                double decimalPart = Value - Math.Floor(Value);

                // With the "0" format a kept value still prints as an integer, so 1.2 appears as
                // "1".
                string format = "0";

                if (decimalPart <= 0.2)
                {
                    // Keep it
                }
                else if (decimalPart <= 0.7)
                {
                    // Only this branch needs one decimal, otherwise 1.5 would print as "2".
                    Value = Math.Floor(Value) + 0.5;
                    format = "0.0";
                }
                else
                {
                    Value = Math.Ceiling(Value);
                }

                // At this point value should be rounded.
                return String.Format(CultureInfo.InvariantCulture, "{0:" + format + "}", Value);
            }

            /// <summary>
            /// Returns a string representation of the copper weight in OZ, adjusting to fit JLCPCB usage.
            /// 
            /// https://support.jlcpcb.com/article/149-what-are-the-copper-weight-tolerances-on-your-pcbs#:~:text=%202-%20oz%20Copper%20%2F%2070%20μm,60%20deg%20C%20use%2010%25
            /// </summary>
            public string getCopperWeight_OZ()
            {
                double copper_weight = (double) Board["copper_weight"];

                return getCopperWeight(copper_weight);
            }

            /// <summary>
            /// Same than getCopperWeight_OZ but for the intermediate layers.
            /// </summary>
            public string getInnerCopperWeight_OZ()
            {
                double copper_weight = (double) Board["inner_copper_weight"];

                double decimalPart = copper_weight - Math.Floor(copper_weight);

                // Unlike the outer layers, no snapping here: the fraction only picks the format,
                // so 0.5 prints "0.5" but 1.1 prints "1" and 1.3 prints "1.3".
                if (decimalPart > 0.2) return String.Format(CultureInfo.InvariantCulture, "{0:0.0}", copper_weight);
                return String.Format(CultureInfo.InvariantCulture, "{0:0}", copper_weight);
            }

            /// <summary>
            /// Returns a string representation of the measure for the finish.
            /// </summary>
            /// <returns>The figure, "1" on no value</returns>
            public string getFinishThickness()
            {
                int finish = (int) Board["finish"];

                // Unmapped finishes fall back to "1" rather than failing; getFinish is the one
                // that rejects them.
                return FinishThickMap.Get(finish, "1");
            }

            /// <summary>
            /// Returns a string representation for the Finish value accepted by the CSV.
            /// </summary>
            /// <returns>The finish value</returns>
            /// <exception cref="JLCPCBIncompatException">When the finish selected is not available.</exception>
            public string getFinish()
            {
                int finish = (int) Board["finish"];

                string combo = FinishMap.Get(finish);
                // The "@foruser:" prefix on these messages marks text meant to be shown to the
                // user.
                if (combo == "") throw new JLCPCBIncompatException($"@foruser: Instant quotation is not available for the finishing selected.");

                return combo;
            }

            /// <summary>
            /// Returns a string representation for the gold fingers options.
            /// </summary>
            /// <returns>The fingers option value</returns>
            /// <exception cref="JLCPCBIncompatException">When the fingers option selected is not available.</exception>
            public string getGoldFingers()
            {
                int finishFIG = (int) Board["fingers"];

                string fig = FingersMap.Get(finishFIG);
                if (fig == "") throw new JLCPCBIncompatException($"@foruser: Instant quotation is not available for the fingers option selected.");

                return fig;
            }

            #region Impl.

            public class IntValueMap
            {
                public class IntValueMapItem
                {
                    public int From = 0;
                    public string To = "";

                    public IntValueMapItem(int From, string To)
                    {
                        this.From = From;
                        this.To = To;
                    }
                }

                public void Add(int From, string To)
                {
                    Map.Add(new IntValueMapItem(From, To));
                }

                /// <summary>
                /// Linear search returning the first match, so for a duplicated key the first value
                /// added wins.
                /// </summary>
                public string Get(int From, string def = "")
                {
                    foreach (IntValueMapItem item in Map)
                        if (item.From == From)
                            return item.To;

                    return def;
                }

                private List<IntValueMapItem> Map = new List<IntValueMapItem>();
            }

            public class PossibleFloatValuesList
            {
                private List<double> Values = new List<double>();

                public PossibleFloatValuesList()
                {
                    
                }

                public void Add(double Value)
                {
                    Values.Add(Value);
                }

                /// <summary>
                /// Returns an equal value in the list.
                /// </summary>
                /// <param name="Val">Value to compare</param>
                /// <param name="MaxError">Largest difference accepted</param>
                /// <returns>NaN on not found</returns>
                public double GetEqual(double Val, double MaxError = 0.001)
                {
                    // Empty list and no entry within MaxError both yield NaN; callers must test
                    // with double.IsNaN, as NaN never compares equal.
                    if (Values.Count == 0) return double.NaN;

                    double closest = double.NaN;
                    foreach (double val in Values) 
                    {
                        double error = Math.Abs(Val - val);

                        // The first entry within MaxError seeds closest; after that any entry
                        // nearer to Val replaces it, without a further MaxError check, since it is
                        // already nearer than an accepted one.
                        if (double.IsNaN(closest)) 
                        {
                            if (error < MaxError)
                                closest = val;
                        }
                        else 
                        {
                            double currentError = Math.Abs(Val - closest);

                            if (error < currentError) 
                                closest = val;
                        }
                    }

                    return closest;
                }

                /// <summary>
                /// Returns the closest less value in the list.
                /// </summary>
                /// <param name="Val">Value to compare</param>
                /// <returns>The closest less value or -3.4028234663852886E+38 on not found.</returns>
                public double GetLE(double Val)
                {
                    // Bounds are the largest single-precision magnitude, so closest == FLOAT_MIN
                    // acts as the "nothing found yet" marker; a list entry equal to that value
                    // would be indistinguishable from it.
                    double FLOAT_MIN = float.MinValue;
                    double FLOAT_MAX = float.MaxValue;

                    if (Values.Count == 0) return FLOAT_MIN;

                    double minimum = FLOAT_MAX;
                    double maximum = FLOAT_MIN;
                    double closest = FLOAT_MIN;
                    foreach (double val in Values)
                    {
                        if (Val >= val) {
                            // Only entries not above Val are candidates; the first candidate is
                            // taken unconditionally because the distance to the marker is huge.
                            if (Math.Abs(Val - val) < (Math.Abs(Val - closest)) || closest == FLOAT_MIN)
                                closest = val;
                        }

                        if (val < minimum) minimum = val;
                        if (val > maximum) maximum = val;
                    }

                    // Round to minimum or maximum values.
                    if (closest < minimum) closest = minimum;
                    // Values above the largest entry snap to it. Example: list {1, 2}, Val 3.7
                    // gives 2.
                    if (Val > maximum) closest = maximum;

                    return closest;
                }
            }

            #endregion
        }
    }
}
