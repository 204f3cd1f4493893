/*
 * Wraps a native PCB footprint and guesses its footprint type and rotation from where its pads
 * sit. BindFootprintFunctions stores pairs of native function pointers and delegates, and each
 * property calls its delegate with the native handle and the matching pointer. The guess reads the
 * pads once, groups their positions into rows and into columns, and requires both groupings to
 * pass the symmetry predicates. It then picks IC, DIP, DIODE, TRANSISTOR, ECAP or a helper-built
 * type from the line counts and from which of the labels "1", "A", "E" or "+" yield a rotation.
 * Every public member first checks that the constructor has finished.
 */
using Footprints;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Threading;

namespace FENGINE
{
    /// <summary>
    /// Keeps four pointer-and-delegate pairs, one per native query, plus two symmetry predicates
    /// that the constructor builds once and the type guess reuses.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public class CFEngineFootprintPCB : CFEngineFootprint
    {
        /// <summary>
        /// Each pointer is passed back to its paired delegate on every call, together with nthis,
        /// so the delegate does not need to hold either one itself.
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
        /// Both predicates are created in the constructor with this instance: the row predicate
        /// with false and the column predicate with true.
        /// </summary>
        internal FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, bool> IsSimmetricRows;

        internal FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, bool> IsSimmetricCols;

        /// <summary>
        /// Set to 1 only as the last step of the constructor, so anything that reaches
        /// EnsureInitialized before that fails.
        /// </summary>
        internal int InitState;

        /// <summary>
        /// The native handle, stub and kernel go to the base first; the predicates come next and
        /// InitState last, which marks the object as usable.
        /// </summary>
        public CFEngineFootprintPCB(IntPtr nthis, IntPtr stub, FKERNEL.CFKernelObject kernel) : base(nthis, stub, kernel)
        {
            IsSimmetricRows = new FootprintHelpers.RowSymmetryPredicate(this, false);
            IsSimmetricCols = new FootprintHelpers.ColumnSymmetryPredicate(this, true);
            InitState = 1;
        }

        /// <summary>
        /// Must run before any property that calls a delegate, because until then the delegate
        /// fields are null and invoking them throws.
        /// </summary>
        public void BindFootprintFunctions(IntPtr get_pads_func, EngineFootprint_GetPadsDelegate get_pads, IntPtr is_on_top_func, EngineFootprint_IsOnTopDelegate is_on_top, IntPtr get_objects_func, EngineFootprint_GetObjectsDelegate get_objects, IntPtr get_ref_point_func, EngineFootprint_GetRefPointDelegate get_ref_point)
        {
            m_GetPadsFunc = get_pads_func;
            m_GetPads = get_pads;
            m_IsOnTopFunc = is_on_top_func;
            m_IsOnTop = is_on_top;
            m_GetObjectsFunc = get_objects_func;
            m_GetObjects = get_objects;
            m_GetRefPointFunc = get_ref_point_func;
            m_GetRefPoint = get_ref_point;
        }

        /// <summary>
        /// Reads InitState through Volatile.Read so another thread does not check a stale value; a
        /// value below 1 sends control to FailInit, which raises an initialization error.
        /// </summary>
        private void EnsureInitialized()
        {
            if (Volatile.Read(ref InitState) < 1)
            {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
        }

        /// <summary>
        /// Every read calls into native code again, which is why the type guess reads the pads once
        /// into a local and passes that array around.
        /// </summary>
        public CFEngineObject[] GetPads
        {
            get
            {
                EnsureInitialized();
                return m_GetPads(nthis, m_GetPadsFunc);
            }
        }

        public bool IsOnTop
        {
            get
            {
                EnsureInitialized();
                return m_IsOnTop(nthis, m_IsOnTopFunc);
            }
        }

        /// <summary>
        /// Makes the same native call as GetObjects, passing true where GetObjects passes false.
        /// </summary>
        public CFEngineObject[] GetSilkObjects
        {
            get
            {
                EnsureInitialized();
                return m_GetObjects(nthis, m_GetObjectsFunc, true);
            }
        }

        public CFEngineObject[] GetObjects
        {
            get
            {
                EnsureInitialized();
                return m_GetObjects(nthis, m_GetObjectsFunc, false);
            }
        }

        /// <summary>
        /// A new FPOINTD is handed to the native call, and its value is read afterwards, so the
        /// result is whatever the call left in it.
        /// </summary>
        public Tuple<double, double> GetRefPoint
        {
            get
            {
                EnsureInitialized();
                FGLOBAL.FPOINTD point = new FGLOBAL.FPOINTD();
                m_GetRefPoint(nthis, m_GetRefPointFunc, point);
                return point.value;
            }
        }

        /// <summary>
        /// Returns the empty tuple unless both the rows and the columns are symmetric, and also
        /// when there are no lines. Otherwise the smaller of the row and column counts decides
        /// between a two-or-more-line package and a single-line part.
        /// </summary>
        public Tuple<FootprintType, FSharpOption<double>> GuessPolarFootprintTypeAndOrientation
        {
            get
            {
                EnsureInitialized();
                // Read once and shared by the type resolver, the rotation finder and every
                // footprint type built below.
                bool isOnTop = IsOnTop;
                FSharpFunc<CFEngineObject[], double> getPadDistance = FootprintHelpers.PadDistance.Instance;
                FSharpFunc<CFEngineObject[], FootprintType> build_footprint_type = new FootprintHelpers.FootprintTypeResolver(this, isOnTop, getPadDistance);
                FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, FSharpFunc<int, Tuple<CFEngineObject, CFEngineObject, CFEngineObject, CFEngineObject>>> orientation_mapper = FootprintHelpers.CornerPadsFinder.Instance;
                FSharpFunc<string, FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, FSharpOption<double>>> rc_with_orientation = new FootprintHelpers.FindRotationByName(isOnTop, orientation_mapper);
                FSharpFunc<string, FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, FSharpOption<double>>> c_with_orientation = FootprintHelpers.RotationByEdge.Instance;
                CFEngineObject[] pads = GetPads;
                Tuple<FSharpList<FSharpList<CFEngineObject>>, FSharpList<FSharpList<CFEngineObject>>> rowsAndCols = BuildPadRowsAndCols(pads);
                FSharpList<FSharpList<CFEngineObject>> rows = rowsAndCols.Item1;
                FSharpList<FSharpList<CFEngineObject>> cols = rowsAndCols.Item2;
                int rowCount = ListModule.Length(rows);
                int colCount = ListModule.Length(cols);
                // Orders the counts so the first is the smaller one; 2 rows and 8 columns give (2,
                // 8), and 8 rows and 2 columns give the same pair, so a DIP is detected in either
                // orientation.
                Tuple<int, int> lineCounts = ((rowCount <= colCount) ? new Tuple<int, int>(rowCount, colCount) : new Tuple<int, int>(colCount, rowCount));
                int minLines = lineCounts.Item1;
                int maxLines = lineCounts.Item2;
                // && stops early, so the columns are not checked when the rows already fail.
                bool bothSymmetric = IsSimmetricRows.Invoke(rows) && IsSimmetricCols.Invoke(cols);
                FSharpTypeFunc emptyResult = FootprintHelpers.EmptyFootprintTuple.Instance;
                if (bothSymmetric)
                {
                    // Worked out once here and used by every branch that builds a type.
                    bool isSMD = IsSMD(pads);
                    if (minLines > 1)
                    {
                        // The same "1" lookup on the rows gives the rotation for both IC and DIP.
                        FSharpOption<double> rotation = FSharpFunc<string, FSharpList<FSharpList<CFEngineObject>>>.InvokeFast<FSharpOption<double>>(rc_with_orientation, "1", rows);
                        // An equal number of rows and columns makes it an IC, otherwise it is a
                        // DIP. Both take the line count, so a 4 by 4 grid gives 4.
                        if (minLines == maxLines)
                        {
                            return new Tuple<FootprintType, FSharpOption<double>>(FootprintType.NewIC(minLines, isOnTop, isSMD), rotation);
                        }
                        return new Tuple<FootprintType, FSharpOption<double>>(FootprintType.NewDIP(minLines, isOnTop, isSMD), rotation);
                    }
                    if (minLines == 1)
                    {
                        // All three lookups run before any test, but the checks below take them in
                        // a fixed order, so a part that matches both "A" and "E" becomes a DIODE.
                        FSharpOption<double> diodeRotation = FSharpFunc<string, FSharpList<FSharpList<CFEngineObject>>>.InvokeFast<FSharpOption<double>>(c_with_orientation, "A", rows);
                        FSharpOption<double> transistorRotation = FSharpFunc<string, FSharpList<FSharpList<CFEngineObject>>>.InvokeFast<FSharpOption<double>>(c_with_orientation, "E", rows);
                        FSharpOption<double> ecapRotation = FSharpFunc<string, FSharpList<FSharpList<CFEngineObject>>>.InvokeFast<FSharpOption<double>>(c_with_orientation, "+", rows);
                        // The cast truncates toward zero, so a pad distance of 2.54 is stored as
                        // 2.
                        int padDistance = (int)getPadDistance.Invoke(pads);
                        // A null FSharpOption is None, so a non-null value means the lookup found
                        // a rotation.
                        if (diodeRotation != null)
                        {
                            return new Tuple<FootprintType, FSharpOption<double>>(FootprintType.NewDIODE(padDistance, isOnTop, isSMD), diodeRotation);
                        }
                        if (transistorRotation != null)
                        {
                            return new Tuple<FootprintType, FSharpOption<double>>(FootprintType.NewTRANSISTOR(padDistance, isOnTop, isSMD), transistorRotation);
                        }
                        if (ecapRotation != null)
                        {
                            return new Tuple<FootprintType, FSharpOption<double>>(FootprintType.NewECAP(padDistance, isOnTop, isSMD), ecapRotation);
                        }
                        // When none of the three labels gives a rotation, the type comes from the
                        // resolver and the rotation from a "1" lookup, which may itself be None.
                        FSharpOption<double> pin1Rotation = FSharpFunc<string, FSharpList<FSharpList<CFEngineObject>>>.InvokeFast<FSharpOption<double>>(c_with_orientation, "1", rows);
                        return new Tuple<FootprintType, FSharpOption<double>>(build_footprint_type.Invoke(pads), pin1Rotation);
                    }
                    // Reached when the symmetric branch has no lines at all.
                    return (Tuple<FootprintType, FSharpOption<double>>)emptyResult.Specialize<double>();
                }
                return (Tuple<FootprintType, FSharpOption<double>>)emptyResult.Specialize<double>();
            }
        }

        /// <summary>
        /// Both overrides go through the same initialization check before they return true.
        /// </summary>
        public override bool IsFootprintPCB
        {
            get
            {
                EnsureInitialized();
                return true;
            }
        }

        public override bool IsFootprint
        {
            get
            {
                EnsureInitialized();
                return true;
            }
        }

        /// <summary>
        /// Folds from (0, 0), so an empty array gives (0, 0).
        /// </summary>
        internal Tuple<int, int> GetNumPads(CFEngineObject[] pads)
        {
            return ArrayModule.Fold<CFEngineObject, Tuple<int, int>>(FootprintHelpers.PadCounterFactory.Instance, new Tuple<int, int>(0, 0), pads);
        }

        /// <summary>
        /// True only when the first count is strictly larger than the second; a tie such as (3, 3),
        /// or no pads at all, gives false.
        /// </summary>
        internal bool IsSMD(CFEngineObject[] pads)
        {
            Tuple<int, int> numPads = GetNumPads(pads);
            int smtCount = numPads.Item1;
            int pthCount = numPads.Item2;
            return smtCount > pthCount;
        }

        /// <summary>
        /// Returns the rows in Item1 and the columns in Item2, which is the order the type guess
        /// reads them in.
        /// </summary>
        internal Tuple<FSharpList<FSharpList<CFEngineObject>>, FSharpList<FSharpList<CFEngineObject>>> BuildPadRowsAndCols(CFEngineObject[] pads)
        {
            FSharpTypeFunc comparer = FootprintHelpers.ComparerFactory.Instance;
            FSharpTypeFunc grouper = FootprintHelpers.PointRowFactory.Instance;
            // Each entry pairs the pad's x and y with the pad, so sorting and grouping work on
            // positions while the groups keep the pads.
            FSharpList<Tuple<double, double, CFEngineObject>> padPoints = ListModule.OfArray(ArrayModule.Map(FootprintHelpers.PadPositionSelector.Instance, pads));

            // The comparer and the grouper are generic helpers, so each is specialized before use.
            var compare_rows = (FSharpFunc<Tuple<double, double, CFEngineObject>, FSharpFunc<Tuple<double, double, CFEngineObject>, int>>)
                ((FSharpTypeFunc)comparer.Specialize<CFEngineObject>()).Specialize<CFEngineObject>();
            // Grouping runs on this sorted list, so the order of pads inside the groups follows
            // the comparer.
            var sorted_rows = ListModule.SortWith(compare_rows, padPoints);
            var group_rows = (FSharpFunc<FSharpList<Tuple<double, double, CFEngineObject>>, FSharpList<FSharpList<CFEngineObject>>>)
                ((FSharpTypeFunc)grouper.Specialize<double>()).Specialize<CFEngineObject>();
            var rows = group_rows.Invoke(sorted_rows);

            // Columns reuse the same comparer and grouper as rows, with x and y swapped before
            // sorting.
            var swappedPoints = ListModule.Map(FootprintHelpers.SwapXYFunc.Instance, padPoints);
            // A fresh specialization of the same comparer with the same type arguments; only the
            // swapped input makes these columns rather than rows.
            var compare_cols = (FSharpFunc<Tuple<double, double, CFEngineObject>, FSharpFunc<Tuple<double, double, CFEngineObject>, int>>)
                ((FSharpTypeFunc)comparer.Specialize<CFEngineObject>()).Specialize<CFEngineObject>();
            var sorted_cols = ListModule.SortWith(compare_cols, swappedPoints);
            var group_cols = (FSharpFunc<FSharpList<Tuple<double, double, CFEngineObject>>, FSharpList<FSharpList<CFEngineObject>>>)
                ((FSharpTypeFunc)grouper.Specialize<double>()).Specialize<CFEngineObject>();
            var cols = group_cols.Invoke(sorted_cols);

            return Tuple.Create(rows, cols);
        }

        /// <summary>
        /// Takes is_cols and the lines as two curried arguments, which lets the constructor fix
        /// is_cols ahead of time inside each predicate.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal bool IsSimmetric(bool is_cols, FSharpList<FSharpList<CFEngineObject>> rows)
        {
            // is_cols is passed to the selector, so Item1 below is whichever coordinate that
            // selector puts first.
            FSharpFunc<CFEngineObject, Tuple<double, double>> get_center = new FootprintHelpers.XYSelector(is_cols);
            // An empty grouping counts as not symmetric, so a footprint with no pads never passes
            // the check.
            if (rows.Equals(FSharpList<FSharpList<CFEngineObject>>.Empty, LanguagePrimitives.GenericEqualityComparer))
            {
                return false;
            }
            FSharpList<CFEngineObject> firstRow = rows[0];
            if (firstRow.Equals(FSharpList<CFEngineObject>.Empty, LanguagePrimitives.GenericEqualityComparer))
            {
                return false;
            }
            // Only the first line sets the reference centre: first and last coordinates 0 and 10
            // give an average of 5, and every line is then checked against 5.
            int last = ListModule.Length(firstRow) - 1;
            double firstCoord = get_center.Invoke(firstRow[0]).Item1;
            double lastCoord = get_center.Invoke(firstRow[last]).Item1;
            double avg = (firstCoord + lastCoord) / 2.0;
            FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, bool> check_symmetricity = new FootprintHelpers.RowsCenterSymmetry(get_center, avg);
            return check_symmetricity.Invoke(rows);
        }
    }
}
