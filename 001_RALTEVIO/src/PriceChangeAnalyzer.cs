/*
 * Compares one JSON price file against every other JSON file in a folder and builds a plain-text
 * report of which board designs have different price combinations. The constructor loads the base
 * set and the other sets, sorting the others newest first, and stores any loading failure as an
 * error message instead of throwing. BuildReport, or Go, must run before getReport returns
 * anything. It then holds either that error or, for each other set, the output of
 * CompareBasePriceWith. Pairing works through each combo's Matched flag, so those flags are
 * scratch state rewritten for every board compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Web.Script.Serialization;

namespace RALTEVIO
{
    public class PriceChangeAnalyzer
    {
        /// <summary>
        /// Tolerance in price units for two board prices to count as equal; the test is strict, so
        /// 100 and 104.99 match but 100 and 105 do not.
        /// </summary>
        private const double PRICE_PRECISION = 5;
        public PricingSet BasePrice = null;
        public List<PricingSet> OtherPrices = new List<PricingSet>();
        private string Report = "";
        private string Error = "";
        private string ErrMark = "***";
        private string SEPARATOR =
            "----------------------------------------------------------" +
            Environment.NewLine + Environment.NewLine;

        // -----------------------------------------------
        public PriceChangeAnalyzer(string Dir, string BaseFile)
        {
            // Any failure below, including one bad other file, ends loading and is kept in Error;
            // sets already added stay in OtherPrices, but BuildReport then reports only the error.
            try
            {
                // load base file
                try { BasePrice = new PricingSet(BaseFile); }
                catch (Exception x) { throw new Exception("Error loading data from " + BaseFile + ": " + x.Message); }

                // save base file name
                string BaseFileName = Path.GetFileName(BaseFile);

                // load other sets
                string[] files = Directory.GetFiles(Dir);
                foreach (string FileName in files)
                {
                    // make sure not Base file
                    string FileNameNoDir = Path.GetFileName(FileName);
                    // Only the bare file name is compared, ignoring case and surrounding spaces,
                    // so a same-named file in Dir is skipped even if BaseFile lives elsewhere.
                    if (FileNameNoDir.ToUpper().Trim() == BaseFileName.ToUpper().Trim()) continue;
                    // check if json file
                    if (Path.GetExtension(FileName).ToLower() == ".json")
                    {
                        // load the set
                        try
                        {
                            PricingSet Set = new PricingSet(FileName);
                            OtherPrices.Add(Set);
                        }
                        catch (Exception x) { throw new Exception("Error loading data from " + FileName + ": " + x.Message); }

                    }
                }
                if (OtherPrices.Count == 0) throw new Exception("Nothing to compare with. No other prices found in " + Dir);
                // Orders by PricingSet.CompareTo, so the set with the largest time comes first in
                // the report.
                OtherPrices.Sort();
            }
            catch (Exception x) { Error = x.Message; }
        }

        // ------------------------------
        private BoardPriceInfo GetBoardPriceByDesignName(string design, PricingSet Prices)
        {
            // Ignores case and surrounding spaces on both sides and returns the first matching
            // board, or null when none matches.
            design = design.ToLower().Trim();
            foreach (BoardPriceInfo BoardPrice in Prices.Prices) if (BoardPrice.design.ToLower().Trim() == design) return BoardPrice;
            return null;
        }
        public string indent(int Val)
        {
            // Builds a string of Val spaces; zero or a negative Val gives an empty string.
            string spaces = "";
            while (Val > 0)
            {
                spaces += " ";
                Val--;
            }
            return spaces;
        }

        // --------------------------------------------
        public string CompareBasePriceWith(PricingSet Prices)
        {
            // This local hides the indent method; it holds the current indent: two spaces for
            // design lines, four or six for details.
            string indent = "";
            string rv = Prices.Name + " (" + Prices.version_info + "):" + Environment.NewLine;
            // Only designs in the base set are checked; designs found only in the other set never
            // appear in the report.
            foreach (BoardPriceInfo BoardPrice in BasePrice.Prices)
            {
                indent = "  ";
                rv += indent + BoardPrice.design + ": ";
                indent = "    ";
                // get the price of this board in the other set
                BoardPriceInfo ToPrice = GetBoardPriceByDesignName(BoardPrice.design, Prices);
                if (ToPrice == null) rv += ErrMark + "Not found" + Environment.NewLine;
                else
                {
                    // find match for base combination in the alternative prices
                    bool ExactMatch = true;
                    // first reset all matched for the To
                    foreach (PriceComboInfo T in ToPrice.combos) T.Matched = false;
                    // match base prices to To prices
                    foreach (PriceComboInfo B in BoardPrice.combos)
                    {
                        // reset matched for all combos B
                        B.Matched = false;
                        // Greedy pairing: each base combo takes the first other combo with the
                        // same fabid, a price within PRICE_PRECISION and not yet taken, so no
                        // other combo pairs twice.
                        foreach (PriceComboInfo T in ToPrice.combos)
                        {
                            if (B.fabid == T.fabid && Math.Abs(B.boardprice - T.boardprice) < PRICE_PRECISION && !T.Matched)
                            {
                                T.Matched = true;
                                B.Matched = true;
                                break;
                            }
                        }
                        if (!B.Matched) ExactMatch = false;
                    }
                    // Checking the other side catches extra combos: two base combos that both pair
                    // against three other combos leave one unmatched, which still counts as a
                    // mismatch.
                    bool AllToMatched = true;
                    foreach (PriceComboInfo T in ToPrice.combos) if (!T.Matched) AllToMatched = false;

                    // if i didn't find all combinations return description
                    if (!AllToMatched || !ExactMatch)
                    {
                        rv += ErrMark + "Price mismatch:" + Environment.NewLine;
                        indent = "      ";
                        // Lists every combo of the other set, matched or not; an empty result
                        // means the board has no combos there and is labelled NEW.
                        string db_version = VisualizeCombos(ToPrice.combos, indent, false);
                        if (db_version == "") rv += indent + "NEW:" + Environment.NewLine;
                        else
                        {
                            rv += db_version;
                            rv += indent + "VS current:" + Environment.NewLine;
                        }
                        // The base combos print last, so the other set's prices come first and the
                        // current ones after "VS current:".
                        rv += VisualizeCombos(BoardPrice.combos, indent, false) + Environment.NewLine;
                    }
                    else rv += "OK" + Environment.NewLine;
                }
            }
            return rv;
        }

        /// <summary>
        /// Writes one line per combo with board price and fab cost to two decimals plus the
        /// manufacturer name; with UnmatchedOnly true, combos paired in the last comparison are
        /// left out.
        /// </summary>
        public string VisualizeCombos(List<PriceComboInfo> Combos, string indent, bool UnmatchedOnly = true)
        {
            string rv = "";
            foreach (PriceComboInfo combo in Combos)
                if (!combo.Matched || !UnmatchedOnly) rv += String.Format("{3}UserTotal: {0:0.00}, FabCost: {1:0.00} {2}{4}",
                combo.boardprice, combo.fab_cost, combo.mfgname, indent, Environment.NewLine);
            return rv;
        }

        public string NewLines(int Count = 1)
        {
            // Returns Count line breaks; zero or a negative Count gives an empty string.
            string newLines = "";
            while (Count > 0)
            {
                newLines += Environment.NewLine;
                Count--;
            }
            return newLines;
        }
        public void Go() { BuildReport(); }
        /// <summary>
        /// Rebuilds Report from scratch on each call; comparisons follow OtherPrices order and each
        /// ends with SEPARATOR.
        /// </summary>
        public void BuildReport()
        {
            // if something went wrong - return the error
            if (Error != string.Empty) Report = Error;
            else
            {
                List<string> Results = new List<string>();

                // report base set name
                Report = "Current: " + BasePrice.Name + NewLines(2);

                // compare boards
                foreach (PricingSet Set in OtherPrices) Results.Add(CompareBasePriceWith(Set));

                // Report generated for each price
                foreach (string comparison in Results) Report += comparison + SEPARATOR;
            }
        }
        /// <summary>
        /// Empty until BuildReport has run.
        /// </summary>
        public string getReport() { return Report; }

        // ------------------------------------------------------------------

        // -------------------- JSON external data format
        public class PriceComboInfo
        {
            public int fabid = 0;
            public string mfgname = "";
            public double fab_cost = 0;
            public double boardprice = 0;
            public double leadtime = 0;
            /// <summary>
            /// Scratch flag written by CompareBasePriceWith while pairing combos.
            /// </summary>
            public bool Matched = false;
        }
        public class BoardPriceInfo
        {
            public string design = "";
            public List<PriceComboInfo> combos = new List<PriceComboInfo>();
        }
        public class PricingSetRaw
        {
            public uint time = 0;
            public string version = "";
            public int price_version = 0;
            /// <summary>
            /// Stays null if the file has no data field; PricingSet then refuses the file.
            /// </summary>
            public List<BoardPriceInfo> data = null;
        }

        public class PricingSet : IComparable<PricingSet>
        {
            public string Name = "";
            public uint time = 0;
            public List<BoardPriceInfo> Prices = null;
            public string version_info = "";
            /// <summary>
            /// Reads and deserializes the whole file; Name is the file name without folder, and
            /// version_info joins version and price_version, so "2.1" and 3 give "2.1, PF:3".
            /// </summary>
            public PricingSet(string FileName)
            {
                Name = Path.GetFileName(FileName);
                JavaScriptSerializer json = new JavaScriptSerializer();
                string Content = File.ReadAllText(FileName);
                PricingSetRaw Data = json.Deserialize<PricingSetRaw>(Content);
                Prices = Data.data;
                if (Prices == null) throw new Exception("No price data found.");
                time = Data.time;
                version_info = Data.version + ", PF:" + Data.price_version.ToString();
            }

            /// <summary>
            /// Sorts newest first: a larger time returns -1, so time 200 precedes time 100; a null
            /// argument returns 1, placing null ahead of any set.
            /// </summary>
            public int CompareTo(PricingSet Set)
            {
                if (Set == null) return 1;
                return time < Set.time ? 1 : (time > Set.time ? -1 : 0);
            }
        }
    }
}
