/*
 * Turns raw board settings, read from Board by key, into the strings a quote needs: solder mask
 * and silk colour, copper weights, finish, finish thickness and gold fingers. Colour, finish and
 * fingers codes are looked up in integer-to-string maps. An empty lookup result raises
 * DormeNexIncompatException with a "@foruser:" message, except for finish thickness, which falls
 * back to "1". Outer copper weight is rounded to whole ounces, with half-ounce steps only when
 * isFlex() is true. The nested PossibleFloatValuesList snaps a number to a value in a list, either
 * the nearest one within a tolerance or the nearest one at or below it.
 */
using CYREDEX;
using System;
using System.Globalization;
using System.Collections.Generic;

namespace RALTEVIO
{
    public partial class LeadTimeDescriptionShortener
    {
        public partial class DormeNexBoardData
        {
            /// <summary>
            /// Ordered list of code-to-text pairs searched linearly, so with duplicate codes only
            /// the first added entry is ever returned.
            /// </summary>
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
                private List<IntValueMapItem> Map = new List<IntValueMapItem>();
                public void Add(int From, string To) {
                    Map.Add(new IntValueMapItem(From, To));
                }
                /// <summary>
                /// Returns def, which is empty by default, when no entry matches; the getters below
                /// treat that empty string as an option that is not offered.
                /// </summary>
                public string Get(int From, string def = "") {
                    foreach (IntValueMapItem row in Map)
                        if (row.From == From)
                            return row.To;
                    return def;
                }
            }

            public string getSolderMaskColor()
            {
                int solder_mask_present = (int)Board["solder_mask_present"];
                int solder_mask_color = (int)Board["solder_mask_color"];
                string mask_color_title = Board["mask_color_title"];
                // A presence of zero or less returns "None" before the colour lookup, so an
                // unmapped colour only raises when a mask is requested.
                if (solder_mask_present <= 0) return "None";
                string res = SolderMaskColorMap.Get(solder_mask_color);
                // The message shows the capitalised title from the board data, because the map has
                // no entry for this code.
                if (res == "") throw new DormeNexIncompatException("@foruser: " + StrUtils.Capitalize(mask_color_title) + " solder mask is not available.");
                return res;
            }

            public string getSilkColor() {
                bool silk_present = (int)Board["silk_present"] > 0;
                int silk_color = (int)Board["silk_color"];
                string silk_color_title = Board["silk_color_title"];
                if (silk_present == false) return "None";
                string res = SilkColorMap.Get(silk_color);
                if (res == "") throw new DormeNexIncompatException("@foruser: " + StrUtils.Capitalize(silk_color_title) + " silk screen is not available.");
                            
                return res;
            }

            /// <summary>
            /// Worked values: 1.2 keeps its fraction and prints "1" under format "0"; 1.3 becomes
            /// "2" on rigid boards; on flex boards 1.3 becomes "1.5" and 1.8 becomes "2".
            /// </summary>
            public string getCopperWeight(double Value)
            {
                double fract = Value - Math.Floor(Value);
                string format = "0";
                if (fract > 0.2) //ALLOW INCH 1/2 oz
                {
                    if (isFlex()) {
                        if (fract <= 0.7)
                        {
                            Value = Math.Floor(Value) + 0.5;
                            format = "0.0";
                        }
                        else
                            Value = Math.Ceiling(Value);
                    }
                    else
                    {
                        Value = Math.Ceiling(Value);
                    }
                }
                return string.Format(CultureInfo.InvariantCulture, "{0:" + format + "}", Value);
            }

            public string getCopperWeight_OZ() {
                double Val = (double)Board["copper_weight"];
                return getCopperWeight(Val);
            }
            /// <summary>
            /// Unlike getCopperWeight, nothing is rounded first; only the format changes. For
            /// example, 0.5 prints "0.5" and 1.1 prints "1".
            /// </summary>
            public string getInnerCopperWeight_OZ()
            {
                double Value = (double)Board["inner_copper_weight"];
                double fract = Value - Math.Floor(Value);
                if (fract > 0.2) //ALLOW INCH 1/2 oz
                    return string.Format(CultureInfo.InvariantCulture, "{0:0.0}", Value);
                else 
                    return string.Format(CultureInfo.InvariantCulture, "{0:0}", Value);                
            }

            public string getFinishThickness()
            {
                int val = (int)Board["finish"];                 
                // An unmapped finish code yields "1" here, while getFinish raises for the same
                // code.
                return FinishThickMap.Get(val, "1");
            }

            public string getFinish()
            {
                int val = (int)Board["finish"];                 
                string ret = FinishMap.Get(val);
                if (ret == "") throw new DormeNexIncompatException("@foruser: Instant quotation is not available for the finishing selected.");
                return ret;
            }

            public string getGoldFingers()
            {                              
                int val = (int)Board["fingers"];                 
                string ret = FingersMap.Get(val);
                if (ret == "") throw new DormeNexIncompatException("@foruser: Instant quotation is not available for the fingers option selected.");
                return ret;
            }

            public class PossibleFloatValuesList
            {
                List<double> Values = new List<double>();
                public PossibleFloatValuesList() {
                }

                public void Add(double Value) {
                    Values.Add(Value);
                }
                /// <summary>
                /// Returns NaN for an empty list or when no value lies within MaxError of Val. The
                /// first value inside the tolerance seeds Result, and any later value that is
                /// closer replaces it. Example: values 1.0 and 1.6 with Val 1.6005 gives 1.6.
                /// </summary>
                public double GetEqual(double Val, double MaxError = 0.001) {
                    if (Values.Count == 0) return double.NaN;
                    double Result = double.NaN;
                    foreach (double v in Values)
                    {
                        double d = Math.Abs(Val - v);

                        if (double.IsNaN(Result))
                        {
                            //First
                            if (d < MaxError)
                                Result = v;
                        }
                        else
                        {
                            double cur = Math.Abs(Val - Result);
                            if (d < cur)
                                Result = v;
                        }
                    }
                    return Result;
                }
                /// <summary>
                /// Picks the closest value not above Val, starting from the float.MinValue
                /// sentinel, which is also returned for an empty list. The result is then clamped
                /// to the list's range. Example: values 0.8 and 1.6 give 0.8 for Val 1.2, 0.8 for
                /// Val 0.5, and 1.6 for Val 2.
                /// </summary>
                public double GetLE(double Val)
                {
                    double Min = float.MinValue;
                    double Max = float.MaxValue;
                    if (Values.Count == 0) return Min;
                    double LocalMin = Max;
                    double LocalMax = Min;
                    double Result = Min;
                    foreach (double v in Values) {
                        if (Val >= v) if (Math.Abs(Val - v) < Math.Abs(Val - Result) || (Result == Min)) Result = v;
                        if (v < LocalMin) LocalMin = v;
                        if (v > LocalMax) LocalMax = v;
                    }
                    // If Val is below every value, Result is still the sentinel, so it is raised
                    // to the smallest value.
                    if (Result < LocalMin) Result = LocalMin;
                    if (Val > LocalMax) Result = LocalMax;
                    return Result;
                }
            }
        }
    }
}
