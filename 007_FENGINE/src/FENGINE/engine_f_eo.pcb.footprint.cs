/*
 * Wraps a PCB footprint whose pads, objects, side and reference point are read through native
 * function pointers paired with delegates, and classifies the footprint from its pad layout. Pads
 * are fetched, grouped into rows and columns by BuildPadRowsAndCols, checked for symmetry and
 * counted. The smaller and larger line counts then pick an IC, DIP, diode, transistor, capacitor
 * or guessed type, with an optional orientation found through a pad label lookup. The pointer
 * fields, the delegates and the two symmetry functions must be set before any property that uses
 * them is read.
 */
using System;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

using FGLOBAL;
using DesignRuleChecks;
using F = Microsoft.FSharp.Core;


namespace FENGINE {

    [Serializable]
    public class CFEngineFootprintPCB : CFEngineFootprint {

        /// <summary>
        /// Each IntPtr is passed, together with nthis, to the delegate declared after it on every
        /// property read.
        /// </summary>
        internal IntPtr m_GetPadsFunc;
        internal EngineFootprint_GetPadsDelegate m_GetPads;
        internal IntPtr m_IsOnTopFunc;
        internal EngineFootprint_IsOnTopDelegate m_IsOnTop;
        internal IntPtr m_GetObjectsFunc;
        internal EngineFootprint_GetObjectsDelegate m_GetObjects;
        internal IntPtr m_GetRefPointFunc;
        internal EngineFootprint_GetRefPointDelegate m_GetRefPoint;
        /// <summary>
        /// Applied to the row and column groupings in GuessPolarFootprintTypeAndOrientation; both
        /// must return true for any specific footprint type to be returned.
        /// </summary>
        internal F.FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, bool> IsSimmetricRows;
        internal F.FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, bool> IsSimmetricCols;

        public CFEngineObject[] GetPads => this.m_GetPads(this.nthis, this.m_GetPadsFunc);

        public bool IsOnTop => this.m_IsOnTop(nthis, this.m_IsOnTopFunc);

        /// <summary>
        /// Silk and non-silk objects come from the same native function and are told apart only by
        /// the boolean flag.
        /// </summary>
        public CFEngineObject[] GetSilkObjects => this.m_GetObjects(nthis, this.m_GetObjectsFunc, true);

        public CFEngineObject[] GetObjects => this.m_GetObjects(nthis, this.m_GetObjectsFunc, false);

        public System.Tuple<double, double> GetRefPoint
        {
            get {
                // The native call writes its result into this FPOINTD, so value is read only after
                // the call returns.
                var r = new FPOINTD();
                this.m_GetRefPoint(this.nthis, this.m_GetRefPointFunc, r);
                return r.value;
            }
        }

        public System.Tuple<FootprintType, F.FSharpOption<double>> GuessPolarFootprintTypeAndOrientation
        {
            get {
                bool is_on_top = this.IsOnTop;
                F.FSharpFunc<CFEngineObject[], Double> getMinPitch = MinPitchFunc.Instance;
                F.FSharpFunc<CFEngineObject[], FootprintType> guess_footprint = new FootprintTypeGuesser(this, is_on_top, getMinPitch);
                F.FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, F.FSharpFunc<int, Tuple<CFEngineObject, CFEngineObject, CFEngineObject, CFEngineObject>>> corner_pads = CornerPadSelector.Instance;
                F.FSharpFunc<string, F.FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, F.FSharpOption<double>>> guess_polar =
                    new PadLabelLookup(is_on_top, corner_pads);
                F.FSharpFunc<string, F.FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, F.FSharpOption<double>>> guess_polar_ad =
                    PadLabelLookupFactory.Instance;
                var lst = this.GetPads;
                var rows_cols = this.BuildPadRowsAndCols(lst);
                var rows = rows_cols.Item1;
                var cols = rows_cols.Item2;

                var num_rows = ListModule.Length(rows);
                var num_cols = ListModule.Length(cols);

                // Orders the two counts so the first is the smaller, e.g. 2 rows and 8 columns
                // give min 2 and max 8.
                var min_max = num_rows > num_cols
                    ? new Tuple<int, int>(num_cols, num_rows)
                    : new Tuple<int, int>(num_rows, num_cols);
                var min_lines = min_max.Item1;
                var max_lines = min_max.Item2;

                bool is_simmetric = IsSimmetricRows.Invoke(rows) && IsSimmetricCols.Invoke(cols);
                FSharpTypeFunc default_result = FootprintTypeFunc.Instance;

                // Asymmetric layouts, and symmetric ones with zero lines, fall through to the
                // shared default result.
                if (is_simmetric) {
                    var b_smd = this.IsSMD(lst);
                    if (min_lines > 1) {
                        // The orientation is looked up once with the label "1" and reused for both
                        // the IC and the DIP result.
                        var polar = guess_polar.Invoke("1").Invoke(rows);
                        // Equal counts, e.g. 4 and 4, give an IC; unequal ones, e.g. 2 and 8, give
                        // a DIP; both are sized by the smaller count.
                        if (min_lines == max_lines) {
                            return new Tuple<FootprintType, F.FSharpOption<double>>(
                                FootprintType.NewIC(min_lines, is_on_top, b_smd), polar);
                        }
                        return new Tuple<FootprintType, F.FSharpOption<double>>(
                                FootprintType.NewDIP(min_lines, is_on_top, b_smd), polar);
                    } else if (min_lines == 1) {
                        // With a single line, the labels are tried in the order A, E and +, and
                        // the first one found decides diode, transistor or capacitor; all three
                        // lookups run before any of them is tested.
                        var polar_diode = guess_polar_ad.Invoke("A").Invoke(rows);
                        var polar_transistor = guess_polar_ad.Invoke("E").Invoke(rows);
                        var polar_polcap = guess_polar_ad.Invoke("+").Invoke(rows);
                        // The int cast truncates the minimum pitch toward zero, e.g. 2.54 becomes
                        // 2.
                        var footprint_size = (int)getMinPitch.Invoke(lst);
                        // An F# None option is represented as null, so this test means the label
                        // lookup found something.
                        if (polar_diode != null)
                            return new Tuple<FootprintType, F.FSharpOption<double>>(FootprintType.NewDIODE(footprint_size, is_on_top, b_smd), polar_diode);
                        if (polar_transistor != null)
                            return new Tuple<FootprintType, F.FSharpOption<double>>(FootprintType.NewTRANSISTOR(footprint_size, is_on_top, b_smd), polar_transistor);
                        if (polar_polcap != null)
                            return new Tuple<FootprintType, F.FSharpOption<double>>(FootprintType.NewECAP(footprint_size, is_on_top, b_smd), polar_polcap);
                        // When no polarity label is found, the type is guessed from the pads and
                        // the orientation is looked up with the label "1".
                        var polar_vf = guess_polar_ad.Invoke("1").Invoke(rows);
                        return new Tuple<FootprintType, F.FSharpOption<double>>(guess_footprint.Invoke(lst), polar_vf);
                    }
                    return (Tuple<FootprintType, F.FSharpOption<double>>)default_result.Specialize<double>();
                }
                return (Tuple<FootprintType, F.FSharpOption<double>>)default_result.Specialize<double>();
            }
        }


        public override bool IsFootprintPCB => true;

        public override bool IsFootprint => true;



        /// <summary>
        /// Folds every pad into a pair of counters starting at (0, 0), so an empty array yields (0,
        /// 0).
        /// </summary>
        internal Tuple<int, int> GetNumPads(CFEngineObject[] pads) {
            return ArrayModule.Fold(PadCountFolder.Instance, new Tuple<int, int>(0, 0), pads);
        }

        /// <summary>
        /// True only when the first count strictly exceeds the second; with no pads, (0, 0) gives
        /// false.
        /// </summary>
        internal bool IsSMD(CFEngineObject[] pads) {
            var l = GetNumPads(pads);
            return l.Item1 > l.Item2;
        }


        internal Tuple<FSharpList<FSharpList<CFEngineObject>>, FSharpList<FSharpList<CFEngineObject>>> BuildPadRowsAndCols(CFEngineObject[] pads) {
            FSharpTypeFunc comparer = PadComparerFactory.Instance;
            FSharpTypeFunc grouper = PadGrouper.Instance;
            // Each pad becomes a tuple of two doubles and the pad itself, kept as p0 so that both
            // groupings start from the same positions.
            var p0 = SeqModule.ToList<Tuple<double, double, CFEngineObject>>(new PadPositionEnumerable(pads, null, 0, null));

            var compare_rows = (F.FSharpFunc<Tuple<double, double, CFEngineObject>, F.FSharpFunc<Tuple<double, double, CFEngineObject>, int>>)
                ((FSharpTypeFunc)comparer.Specialize<CFEngineObject>()).Specialize<CFEngineObject>();
            // The rows are grouped from this sorted list, so the grouping depends on the order the
            // comparer gives.
            var sorted_rows = ListModule.SortWith(compare_rows, p0);
            var group_rows = (F.FSharpFunc<FSharpList<Tuple<double, double, CFEngineObject>>, FSharpList<FSharpList<CFEngineObject>>>)
                ((FSharpTypeFunc)grouper.Specialize<double>()).Specialize<CFEngineObject>();
            var rows = group_rows.Invoke(sorted_rows);

            // The same comparer and grouper are reused for columns, so the columns differ from the
            // rows only through this mapping of each position tuple.
            var p1 = ListModule.Map(PadPositionNormalizer.Instance, p0);
            var compare_cols = (F.FSharpFunc<Tuple<double, double, CFEngineObject>, F.FSharpFunc<Tuple<double, double, CFEngineObject>, int>>)
                ((FSharpTypeFunc)comparer.Specialize<CFEngineObject>()).Specialize<CFEngineObject>();
            var sorted_cols = ListModule.SortWith(compare_cols, p1);
            var group_cols = (F.FSharpFunc<FSharpList<Tuple<double, double, CFEngineObject>>, FSharpList<FSharpList<CFEngineObject>>>)
                ((FSharpTypeFunc)grouper.Specialize<double>()).Specialize<CFEngineObject>();
            var cols = group_cols.Invoke(sorted_cols);

            return Tuple.Create(rows, cols);
        }

        internal bool IsSimmetric(bool is_cols, FSharpList<FSharpList<CFEngineObject>> rows) {
            F.FSharpFunc<CFEngineObject, Tuple<double, double>> get_row_edges = new PadCoordinateSelector(is_cols);
            // An empty row list, or an empty first row, is reported as not symmetric instead of
            // failing on the indexing below.
            if (rows.IsEmpty)
                return false;
            var r0 = rows[0];
            if (r0.IsEmpty)
                return false;
            var l = ListModule.Length(r0) - 1;
            var z0 = get_row_edges.Invoke(r0[0]).Item1;
            var z1 = get_row_edges.Invoke(r0[l]).Item1;
            // The centre is the midpoint of the first coordinate of the first and last pads in the
            // first row, e.g. 0 and 10 give 5, and every row is then checked against it.
            var rows_y_edge_center = (z0 + z1) / 2D;
            F.FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, Boolean> is_simmetric_rows = new SymmetryChecker(get_row_edges, rows_y_edge_center);
            return is_simmetric_rows.Invoke(rows);
        }

    }
}
