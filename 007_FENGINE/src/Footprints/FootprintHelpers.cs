/*
 * Classifies PCB footprints and works out their rotation from pad layout, using small F# function
 * objects written as FSharpFunc subclasses, several of which serve as fold steps for ListModule
 * and ArrayModule. FootprintTypeResolver maps a footprint's name prefix, pad distance and silk
 * shapes to a FootprintType. RotationFinder and RotationByEdge turn the place of a named pad
 * within rows of pads into an angle in degrees. PointRowGrouper turns (key, coordinate, item)
 * triples into rows of items, PointOrderComparer orders points by y then x, and RowsCenterSymmetry
 * tests whether rows mirror about a line. Generic helpers are reached through FSharpTypeFunc
 * factories specialized one type parameter at a time, and stateless helpers share a static
 * Instance.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using FENGINE;

namespace Footprints {

static partial class FootprintHelpers {

/// <summary>
/// Wraps Footprint.IsSimmetric as an F# predicate over rows of pads, with is_cols fixed when the
/// closure is built; Invoke passes the stored flag and the rows it is given.
/// </summary>
[Serializable]
internal sealed class RowSymmetryPredicate : FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, bool> {
    public CFEngineFootprintPCB Footprint;
    public bool is_cols;

    internal RowSymmetryPredicate(CFEngineFootprintPCB footprint, bool is_cols) {
        Footprint = footprint;
        this.is_cols = is_cols;
    }

    public override bool Invoke(FSharpList<FSharpList<CFEngineObject>> rows) {
        return Footprint.IsSimmetric(is_cols, rows);
    }
}

/// <summary>
/// Forwards exactly as RowSymmetryPredicate does, so for the same footprint, flag and rows the two
/// classes return the same answer.
/// </summary>
[Serializable]
internal sealed class ColumnSymmetryPredicate : FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, bool> {
    public CFEngineFootprintPCB Footprint;
    public bool is_cols;

    internal ColumnSymmetryPredicate(CFEngineFootprintPCB footprint, bool is_cols) {
        Footprint = footprint;
        this.is_cols = is_cols;
    }

    public override bool Invoke(FSharpList<FSharpList<CFEngineObject>> rows) {
        return Footprint.IsSimmetric(is_cols, rows);
    }
}

/// <summary>
/// Stateless helper giving the distance between the first two pads of an array; any pads after the
/// second are ignored, so the result depends on array order.
/// </summary>
[Serializable]
internal sealed class PadDistance : FSharpFunc<CFEngineObject[], double> {
    internal PadDistance() {
    }

    public override double Invoke(CFEngineObject[] pads) {
        // With zero or one pad there is no pair to measure, so 0 is returned instead of indexing
        // past the end.
        if (ArrayModule.Length<CFEngineObject>(pads) < 2) {
            return 0d;
        }
        Tuple<double, double> first = pads[0].GetKernelObject.position;
        Tuple<double, double> second = pads[1].GetKernelObject.position;
        return FGLOBAL.FPOINTD.Distance(first.Item1, first.Item2, second.Item1, second.Item2);
    }

    internal static readonly PadDistance Instance = new PadDistance();
}

/// <summary>
/// Fold step that counts silk objects as (circles, traces). IsCircle is tested first, so an object
/// reporting both counts only as a circle, and any other object leaves the pair unchanged. Example:
/// from (0,0), a circle gives (1,0) and then a trace gives (1,1).
/// </summary>
[Serializable]
internal sealed class CircleTraceCounter : OptimizedClosures.FSharpFunc<Tuple<int, int>, CFEngineObject, Tuple<int, int>> {
    internal CircleTraceCounter() {
    }

    public override Tuple<int, int> Invoke(Tuple<int, int> counts, CFEngineObject obj) {
        int circles = counts.Item1;
        int traces = counts.Item2;
        if (obj.IsCircle) {
            return new Tuple<int, int>(circles + 1, traces);
        }
        if (obj.IsTrace) {
            return new Tuple<int, int>(circles, traces + 1);
        }
        return new Tuple<int, int>(circles, traces);
    }

    internal static readonly CircleTraceCounter Instance = new CircleTraceCounter();
}

[Serializable]
internal sealed partial class HasSilkPair : FSharpFunc<Unit, bool> {
    public CFEngineFootprintPCB Footprint;

    internal HasSilkPair(CFEngineFootprintPCB footprint) {
        this.Footprint = footprint;
    }

    /// <summary>
    /// Folds the footprint's silk objects with CircleTraceCounter from (0,0) and is true only for
    /// at least one circle and more than one trace: 1 circle and 2 traces give true, while 3
    /// circles with 1 trace, or 0 circles with 5 traces, give false. The Unit argument is not read.
    /// </summary>
    public override bool Invoke(Unit unit) {
        // CircleTraceCounter is a two-argument optimized closure, but ArrayModule.Fold takes it
        // through its curried base type, so it is held here as a function returning a function.
        FSharpFunc<Tuple<int, int>, FSharpFunc<CFEngineObject, Tuple<int, int>>> counter = CircleTraceCounter.Instance;
        CFEngineObject[] silk = this.Footprint.GetSilkObjects;
        Tuple<int, int> counts = ArrayModule.Fold<CFEngineObject, Tuple<int, int>>(counter, new Tuple<int, int>(0, 0), silk);
        int traces = counts.Item2;
        int circles = counts.Item1;
        if (circles > 0) {
            return traces > 1;
        }
        return false;
    }
}

/// <summary>
/// Chooses a FootprintType from the footprint's reference prefix and packs the truncated pad
/// distance, the is_top flag and the SMD test into the result; the distance function is injected,
/// and PadDistance matches its signature.
/// </summary>
[Serializable]
internal sealed class FootprintTypeResolver : FSharpFunc<CFEngineObject[], FootprintType> {
    public CFEngineFootprintPCB Footprint;
    public bool is_top;
    public FSharpFunc<CFEngineObject[], double> GetDistanceBetweenPads;

    internal FootprintTypeResolver(CFEngineFootprintPCB footprint, bool is_top, FSharpFunc<CFEngineObject[], double> GetDistanceBetweenPads) {
        this.Footprint = footprint;
        this.is_top = is_top;
        this.GetDistanceBetweenPads = GetDistanceBetweenPads;
    }

    public override FootprintType Invoke(CFEngineObject[] pads) {
        // Built on each call but invoked only for the "C" prefix, so silk objects are read only in
        // that case.
        FSharpFunc<Unit, bool> hasSilkPair = new HasSilkPair(this.Footprint);
        // The non-digits before the first digit are the prefix: "D12" gives "D" and "LED1" gives
        // "LED".
        Match match = Regex.Match(this.Footprint.GetName, "^(\\D+)\\d+");
        // Names that do not start with non-digits followed by a digit, such as "1A" or "U", leave
        // the prefix empty and end in FootprintType.NONE. The pattern is anchored only at the
        // start, so "D12A" still gives "D".
        string prefix;
        if (match.Success) {
            prefix = match.Groups[1].ToString().ToUpper();
        } else {
            prefix = "";
        }
        // The cast truncates toward zero, so a distance of 2.54 is passed on as 2.
        int distance = (int)GetDistanceBetweenPads.Invoke(pads);
        // Computed before the prefix test, so IsSMD runs even when NONE is returned.
        bool isSmd = this.Footprint.IsSMD(pads);
        // Upper-casing makes the match case-insensitive: "led3" gives "LED" and resolves to DIODE.
        string key = prefix.ToUpper();
        if (string.Equals(key, "D") || string.Equals(key, "LED")) {
            return FootprintType.NewDIODE(distance, is_top, isSmd);
        }
        // A "C" prefix becomes ECAP only when HasSilkPair finds a circle and at least two traces
        // on the silk; otherwise it resolves to NONE, the same as an unknown prefix.
        if (string.Equals(key, "C")) {
            if (hasSilkPair.Invoke(null)) {
                return FootprintType.NewECAP(distance, is_top, isSmd);
            }
            return FootprintType.NONE;
        }
        if (string.Equals(key, "Q")) {
            return FootprintType.NewTRANSISTOR(distance, is_top, isSmd);
        }
        return FootprintType.NONE;
    }
}

/// <summary>
/// Returns the first and last pad of row start_row and of its mirror row counted from the end, as
/// (first row start, first row end, last row start, last row end). Example: with 4 rows and
/// start_row 1, rows 1 and 2 are used. start_row must index an existing row, and both rows must be
/// non-empty, for the indexing to succeed.
/// </summary>
[Serializable]
internal sealed class CornerPadsFinder : OptimizedClosures.FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, int, Tuple<CFEngineObject, CFEngineObject, CFEngineObject, CFEngineObject>> {
    internal CornerPadsFinder() {
    }

    public override Tuple<CFEngineObject, CFEngineObject, CFEngineObject, CFEngineObject> Invoke(FSharpList<FSharpList<CFEngineObject>> pad_rows, int start_row) {
        FSharpList<CFEngineObject> firstRow = pad_rows[start_row];
        CFEngineObject firstRowStart = firstRow[0];
        CFEngineObject firstRowEnd = firstRow[ListModule.Length<CFEngineObject>(firstRow) - 1];
        // Mirror index is length - 1 - start_row, so start_row 0 pairs the first row with the
        // last.
        FSharpList<CFEngineObject> lastRow = pad_rows[ListModule.Length<FSharpList<CFEngineObject>>(pad_rows) - 1 - start_row];
        CFEngineObject lastRowStart = lastRow[0];
        CFEngineObject lastRowEnd = lastRow[ListModule.Length<CFEngineObject>(lastRow) - 1];
        return new Tuple<CFEngineObject, CFEngineObject, CFEngineObject, CFEngineObject>(firstRowStart, firstRowEnd, lastRowStart, lastRowEnd);
    }

    internal static readonly CornerPadsFinder Instance = new CornerPadsFinder();
}

/// <summary>
/// Fold step over (name, rotation) candidates that replaces the running result with the candidate's
/// rotation when the names match ignoring case. Because the result is overwritten on every match,
/// the last matching candidate wins when several share a name.
/// </summary>
[Serializable]
internal sealed class PadNameMatcher : OptimizedClosures.FSharpFunc<FSharpOption<double>, Tuple<string, double>, FSharpOption<double>> {
    public string pad_name;

    internal PadNameMatcher(string pad_name) {
        this.pad_name = pad_name;
    }

    public override FSharpOption<double> Invoke(FSharpOption<double> result, Tuple<string, double> candidate) {
        string name = candidate.Item1;
        double rotation = candidate.Item2;
        if (string.Equals(pad_name.ToUpper(), name.ToUpper())) {
            return FSharpOption<double>.Some(rotation);
        }
        return result;
    }
}

/// <summary>
/// Searches ring by ring, from the outermost pair of rows inward, for a corner pad named pad_name
/// and returns the angle tied to that corner, or None (null) once no ring is left.
/// </summary>
[Serializable]
internal sealed class RotationFinder : FSharpFunc<int, FSharpOption<double>> {
    public bool is_top;
    public FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, FSharpFunc<int, Tuple<CFEngineObject, CFEngineObject, CFEngineObject, CFEngineObject>>> GetPadsAtCorners;
    public string pad_name;
    public FSharpList<FSharpList<CFEngineObject>> pad_rows;

    internal RotationFinder(bool is_top, FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, FSharpFunc<int, Tuple<CFEngineObject, CFEngineObject, CFEngineObject, CFEngineObject>>> GetPadsAtCorners, string pad_name, FSharpList<FSharpList<CFEngineObject>> pad_rows) {
        this.is_top = is_top;
        this.GetPadsAtCorners = GetPadsAtCorners;
        this.pad_name = pad_name;
        this.pad_rows = pad_rows;
    }

    public override FSharpOption<double> Invoke(int start_row) {
        while (true) {
            // Stops when fewer than two rows remain between start_row and its mirror. With 5 rows,
            // start_row 0 and 1 are tried and 2 returns None, so the middle row is never searched;
            // with 4 rows, start_row 2 stops.
            if (ListModule.Length<FSharpList<CFEngineObject>>(pad_rows) - start_row * 2 < 2) {
                return null;
            }
            // Only the first row's length is checked, on every pass; a first row with a single pad
            // ends the search with None.
            if (ListModule.Length<CFEngineObject>(pad_rows[0]) < 2) {
                return null;
            }
            Tuple<CFEngineObject, CFEngineObject, CFEngineObject, CFEngineObject> corners = FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, int>.InvokeFast<Tuple<CFEngineObject, CFEngineObject, CFEngineObject, CFEngineObject>>(GetPadsAtCorners, pad_rows, start_row);
            CFEngineObject firstRowStart = corners.Item1;
            CFEngineObject firstRowEnd = corners.Item2;
            CFEngineObject lastRowStart = corners.Item3;
            CFEngineObject lastRowEnd = corners.Item4;
            FSharpList<Tuple<string, double>> candidates;
            // The angles walk around the four corners. The bottom side runs the same cycle one
            // step ahead, so each corner's bottom angle is its top angle plus 90, modulo 360:
            // firstRowEnd is 0 on top and 90 underneath, firstRowStart is 270 on top and 0
            // underneath.
            if (is_top) {
                candidates = ListModule.OfArray(new[] {
                    new Tuple<string, double>(firstRowEnd.GetName, 0d),
                    new Tuple<string, double>(lastRowEnd.GetName, 90d),
                    new Tuple<string, double>(lastRowStart.GetName, 180d),
                    new Tuple<string, double>(firstRowStart.GetName, 270d)
                });
            } else {
                candidates = ListModule.OfArray(new[] {
                    new Tuple<string, double>(firstRowStart.GetName, 0d),
                    new Tuple<string, double>(firstRowEnd.GetName, 90d),
                    new Tuple<string, double>(lastRowEnd.GetName, 180d),
                    new Tuple<string, double>(lastRowStart.GetName, 270d)
                });
            }
            // The fold starts from null, which is F#'s None, so a ring with no name match yields
            // null and the loop moves one row inward.
            FSharpOption<double> rotation = ListModule.Fold<Tuple<string, double>, FSharpOption<double>>(new PadNameMatcher(pad_name), null, candidates);
            if (rotation != null) {
                return rotation;
            }
            start_row = start_row + 1;
        }
    }
}

/// <summary>
/// Binds the side flag and the corner finder once; each call builds a RotationFinder over the given
/// name and rows and starts it at row 0, the outermost ring.
/// </summary>
[Serializable]
internal sealed class FindRotationByName : OptimizedClosures.FSharpFunc<string, FSharpList<FSharpList<CFEngineObject>>, FSharpOption<double>> {
    public bool is_top;
    public FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, FSharpFunc<int, Tuple<CFEngineObject, CFEngineObject, CFEngineObject, CFEngineObject>>> GetPadsAtCorners;

    internal FindRotationByName(bool is_top, FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, FSharpFunc<int, Tuple<CFEngineObject, CFEngineObject, CFEngineObject, CFEngineObject>>> GetPadsAtCorners) {
        this.is_top = is_top;
        this.GetPadsAtCorners = GetPadsAtCorners;
    }

    public override FSharpOption<double> Invoke(string pad_name, FSharpList<FSharpList<CFEngineObject>> pad_rows) {
        FSharpFunc<int, FSharpOption<double>> finder = new RotationFinder(is_top, GetPadsAtCorners, pad_name, pad_rows);
        return finder.Invoke(0);
    }
}

/// <summary>
/// Stateless helper that reads a rotation from edge pads only. In a single row, the first pad gives
/// 0 and the last gives 180; a one-pad row matches as 0 because the first test wins. With several
/// rows, only the first pad of the first row (270) and of the last row (90) are checked. rows and
/// its first row must be non-empty, since both branches index them directly.
/// </summary>
[Serializable]
internal sealed class RotationByEdge : OptimizedClosures.FSharpFunc<string, FSharpList<FSharpList<CFEngineObject>>, FSharpOption<double>> {
    internal RotationByEdge() {
    }

    public override FSharpOption<double> Invoke(string pad_name, FSharpList<FSharpList<CFEngineObject>> rows) {
        if (ListModule.Length<FSharpList<CFEngineObject>>(rows) == 1) {
            FSharpList<CFEngineObject> row = rows[0];
            int last = ListModule.Length<CFEngineObject>(row) - 1;
            if (string.Equals(row[0].GetName.ToUpper(), pad_name.ToUpper())) {
                return FSharpOption<double>.Some(0d);
            }
            if (string.Equals(row[last].GetName.ToUpper(), pad_name.ToUpper())) {
                return FSharpOption<double>.Some(180d);
            }
            return null;
        }
        int lastRow = ListModule.Length<FSharpList<CFEngineObject>>(rows) - 1;
        if (string.Equals(rows[0][0].GetName.ToUpper(), pad_name.ToUpper())) {
            return FSharpOption<double>.Some(270d);
        }
        if (string.Equals(rows[lastRow][0].GetName.ToUpper(), pad_name.ToUpper())) {
            return FSharpOption<double>.Some(90d);
        }
        return null;
    }

    internal static readonly RotationByEdge Instance = new RotationByEdge();
}

/// <summary>
/// Type function that returns a (FootprintType.NONE, None) pair for whatever option type it is
/// specialized to; the None is the null written in Specialize.
/// </summary>
[Serializable]
internal sealed class EmptyFootprintTuple : FSharpTypeFunc {
    internal EmptyFootprintTuple() {
    }

    public override object Specialize<T>() {
        return new Tuple<FootprintType, FSharpOption<T>>(FootprintType.NONE, null);
    }

    internal static readonly EmptyFootprintTuple Instance = new EmptyFootprintTuple();
}

/// <summary>
/// Curried fold step holding the counts so far as (count_smt, count_pth): an object whose IsPad is
/// true adds to the first count, and every other object adds to the second. Example: (2,1) followed
/// by an object with IsPad false gives (2,2).
/// </summary>
[Serializable]
internal sealed class PadCounter : FSharpFunc<CFEngineObject, Tuple<int, int>> {
    public int count_smt;
    public int count_pth;

    internal PadCounter(int count_smt, int count_pth) {
        this.count_smt = count_smt;
        this.count_pth = count_pth;
    }

    public override Tuple<int, int> Invoke(CFEngineObject pad) {
        if (pad.IsPad) {
            return new Tuple<int, int>(count_smt + 1, count_pth);
        }
        return new Tuple<int, int>(count_smt, count_pth + 1);
    }
}

/// <summary>
/// Supplies the first curried argument: it takes the running (count_smt, count_pth) pair and
/// returns a PadCounter closed over it, which then takes the next object.
/// </summary>
[Serializable]
internal sealed class PadCounterFactory : FSharpFunc<Tuple<int, int>, FSharpFunc<CFEngineObject, Tuple<int, int>>> {
    internal PadCounterFactory() {
    }

    public override FSharpFunc<CFEngineObject, Tuple<int, int>> Invoke(Tuple<int, int> counts) {
        return new PadCounter(counts.Item1, counts.Item2);
    }

    internal static readonly PadCounterFactory Instance = new PadCounterFactory();
}

/// <summary>
/// First stage of a two-stage type function: Specialize&lt;T1&gt; fixes the tag type of the left
/// point, and the returned ComparerSpecializer fixes the right one, giving a
/// PointOrderComparer&lt;T1, T2&gt;.
/// </summary>
[Serializable]
internal sealed class ComparerFactory : FSharpTypeFunc {
    internal ComparerFactory() {
    }

    public override object Specialize<T>() {
        return new ComparerSpecializer<T>(this);
    }

    internal static readonly ComparerFactory Instance = new ComparerFactory();
}

[Serializable]
internal sealed class ComparerSpecializer<T1> : FSharpTypeFunc {
    public ComparerFactory Factory;

    internal ComparerSpecializer(ComparerFactory factory) {
        Factory = factory;
    }

    public override object Specialize<T2>() {
        return new PointOrderComparer<T1, T2>(Factory, this);
    }
}

/// <summary>
/// Orders (x, y, tag) points by y first and x second, ignoring the tags; coordinates tie when
/// FGLOBAL.NumUtils.IsCoorEqual reports them equal. Example: (3,5) against (1,5) gives 1 because
/// the y values tie and 3 &gt; 1, while (9,2) against (1,5) gives -1 from y alone. 0 comes back
/// only when both coordinates tie.
/// </summary>
[Serializable]
internal sealed class PointOrderComparer<T1, T2> : OptimizedClosures.FSharpFunc<Tuple<double, double, T1>, Tuple<double, double, T2>, int> {
    public ComparerFactory Factory;
    public ComparerSpecializer<T1> Specializer;

    internal PointOrderComparer(ComparerFactory factory, ComparerSpecializer<T1> specializer) {
        Factory = factory;
        Specializer = specializer;
    }

    public override int Invoke(Tuple<double, double, T1> point, Tuple<double, double, T2> other) {
        double x1 = point.Item1;
        double y1 = point.Item2;
        double x2 = other.Item1;
        double y2 = other.Item2;
        if (FGLOBAL.NumUtils.IsCoorEqual(y1, y2)) {
            if (FGLOBAL.NumUtils.IsCoorEqual(x1, x2)) {
                return 0;
            }
            if (x1 < x2) {
                return -1;
            }
            return 1;
        }
        if (y1 < y2) {
            return -1;
        }
        return 1;
    }
}

/// <summary>
/// Type function for RowGrouper, specialized with the item type first and the key type second;
/// PointRowGrouper follows that order.
/// </summary>
[Serializable]
internal sealed class RowGrouperFactory : FSharpTypeFunc {
    internal RowGrouperFactory() {
    }

    public override object Specialize<T>() {
        return new RowGrouperSpecializer<T>(this);
    }

    internal static readonly RowGrouperFactory Instance = new RowGrouperFactory();
}

[Serializable]
internal sealed class RowGrouperSpecializer<TItem> : FSharpTypeFunc {
    public RowGrouperFactory Factory;

    internal RowGrouperSpecializer(RowGrouperFactory factory) {
        Factory = factory;
    }

    public override object Specialize<TKey>() {
        return new RowGrouper<TItem, TKey>(Factory, this);
    }
}

/// <summary>
/// Splits (key, coordinate, item) triples into rows of items, ignoring the key. The state tuple
/// holds the open row, the rows already closed, the remaining triples, and the coordinate of the
/// open row.
/// </summary>
[Serializable]
internal sealed class RowGrouper<TItem, TKey> : FSharpFunc<Tuple<FSharpList<TItem>, FSharpList<FSharpList<TItem>>, FSharpList<Tuple<TKey, double, TItem>>, double>, FSharpList<FSharpList<TItem>>> {
    public RowGrouperFactory Factory;
    public RowGrouperSpecializer<TItem> Specializer;

    internal RowGrouper(RowGrouperFactory factory, RowGrouperSpecializer<TItem> specializer) {
        Factory = factory;
        Specializer = specializer;
    }

    /// <summary>
    /// The loop stands in for tail recursion. Each pass either adds the head to the open row, or
    /// closes the open row and restarts at the head's coordinate without consuming the head. Rows,
    /// and items within each row, come out in reverse order: coordinates 1, 1, 2 for a, b, c give
    /// [[c]; [b; a]]. Empty input gives a list holding one empty row.
    /// </summary>
    public override FSharpList<FSharpList<TItem>> Invoke(Tuple<FSharpList<TItem>, FSharpList<FSharpList<TItem>>, FSharpList<Tuple<TKey, double, TItem>>, double> state) {
        while (true) {
            FSharpList<TItem> row = state.Item1;
            FSharpList<FSharpList<TItem>> rows = state.Item2;
            FSharpList<Tuple<TKey, double, TItem>> rest = state.Item3;
            double current = state.Item4;
            if (rest.IsEmpty) {
                return FSharpList<FSharpList<TItem>>.Cons(row, rows);
            }
            Tuple<TKey, double, TItem> head = rest[0];
            double coor = head.Item2;
            TItem item = head.Item3;
            // PointRowGrouper starts at coordinate 0, so a first triple at 0 joins the open row at
            // once; any other first triple goes through the close branch first.
            if (FGLOBAL.NumUtils.IsCoorEqual(current, coor)) {
                state = new Tuple<FSharpList<TItem>, FSharpList<FSharpList<TItem>>, FSharpList<Tuple<TKey, double, TItem>>, double>(FSharpList<TItem>.Cons(item, row), rows, ListModule.Tail<Tuple<TKey, double, TItem>>(rest), coor);
            } else {
                FSharpList<FSharpList<TItem>> closedRows;
                // Skipping an empty open row keeps the initial empty row out of the result.
                if (row.IsEmpty) {
                    closedRows = rows;
                } else {
                    closedRows = FSharpList<FSharpList<TItem>>.Cons(row, rows);
                }
                state = new Tuple<FSharpList<TItem>, FSharpList<FSharpList<TItem>>, FSharpList<Tuple<TKey, double, TItem>>, double>(FSharpList<TItem>.Empty, closedRows, rest, coor);
            }
        }
    }
}

/// <summary>
/// Type function for PointRowGrouper, specialized with the key type first and then the item type,
/// the reverse of RowGrouperFactory's order.
/// </summary>
[Serializable]
internal sealed class PointRowFactory : FSharpTypeFunc {
    internal PointRowFactory() {
    }

    public override object Specialize<T>() {
        return new PointRowFactorySpecializer<T>(this);
    }

    internal static readonly PointRowFactory Instance = new PointRowFactory();
}

[Serializable]
internal sealed class PointRowFactorySpecializer<TKey> : FSharpTypeFunc {
    public PointRowFactory Factory;

    internal PointRowFactorySpecializer(PointRowFactory factory) {
        Factory = factory;
    }

    public override object Specialize<TItem>() {
        return new PointRowGrouper<TKey, TItem>(Factory, this);
    }
}

[Serializable]
internal sealed class PointRowGrouper<TKey, TItem> : FSharpFunc<FSharpList<Tuple<TKey, double, TItem>>, FSharpList<FSharpList<TItem>>> {
    public PointRowFactory Factory;
    public PointRowFactorySpecializer<TKey> Specializer;

    internal PointRowGrouper(PointRowFactory factory, PointRowFactorySpecializer<TKey> specializer) {
        Factory = factory;
        Specializer = specializer;
    }

    /// <summary>
    /// Starts RowGrouper with an empty open row, no closed rows, all triples and coordinate 0.
    /// Triples with equal coordinates must already sit next to each other, since only consecutive
    /// triples share a row.
    /// </summary>
    public override FSharpList<FSharpList<TItem>> Invoke(FSharpList<Tuple<TKey, double, TItem>> pad_coors) {
        FSharpTypeFunc rowGrouperFactory = RowGrouperFactory.Instance;
        Tuple<FSharpList<TItem>, FSharpList<FSharpList<TItem>>, FSharpList<Tuple<TKey, double, TItem>>, double> start = new Tuple<FSharpList<TItem>, FSharpList<FSharpList<TItem>>, FSharpList<Tuple<TKey, double, TItem>>, double>(FSharpList<TItem>.Empty, FSharpList<FSharpList<TItem>>.Empty, pad_coors, 0d);
        // The nested Specialize calls must name TItem before TKey to match
        // RowGrouperSpecializer<TItem>.Specialize<TKey>; the cast to the concrete function type
        // depends on that order.
        FSharpFunc<Tuple<FSharpList<TItem>, FSharpList<FSharpList<TItem>>, FSharpList<Tuple<TKey, double, TItem>>, double>, FSharpList<FSharpList<TItem>>> grouper = (FSharpFunc<Tuple<FSharpList<TItem>, FSharpList<FSharpList<TItem>>, FSharpList<Tuple<TKey, double, TItem>>, double>, FSharpList<FSharpList<TItem>>>)((FSharpTypeFunc)rowGrouperFactory.Specialize<TItem>()).Specialize<TKey>();
        return grouper.Invoke(start);
    }
}

/// <summary>
/// Tags each pad with its position as (x, y, pad); PointRowGrouper groups on the second element, so
/// such triples group by y.
/// </summary>
[Serializable]
internal sealed class PadPositionSelector : FSharpFunc<CFEngineObject, Tuple<double, double, CFEngineObject>> {
    internal PadPositionSelector() {
    }

    public override Tuple<double, double, CFEngineObject> Invoke(CFEngineObject pad) {
        Tuple<double, double> position = pad.GetKernelObject.position;
        return new Tuple<double, double, CFEngineObject>(position.Item1, position.Item2, pad);
    }

    internal static readonly PadPositionSelector Instance = new PadPositionSelector();
}

/// <summary>
/// Swaps x and y while keeping the pad, so triples grouped after this step group by x instead of y.
/// </summary>
[Serializable]
internal sealed class SwapXYFunc : FSharpFunc<Tuple<double, double, CFEngineObject>, Tuple<double, double, CFEngineObject>> {
    internal SwapXYFunc() {
    }

    public override Tuple<double, double, CFEngineObject> Invoke(Tuple<double, double, CFEngineObject> point) {
        return new Tuple<double, double, CFEngineObject>(point.Item2, point.Item1, point.Item3);
    }

    internal static readonly SwapXYFunc Instance = new SwapXYFunc();
}

/// <summary>
/// Returns a pad's position with the coordinate along the row first: (x, y) normally and (y, x)
/// when is_cols is set, so callers read Item1 as the value compared with the middle line.
/// </summary>
[Serializable]
internal sealed class XYSelector : FSharpFunc<CFEngineObject, Tuple<double, double>> {
    public bool is_cols;

    internal XYSelector(bool is_cols) {
        this.is_cols = is_cols;
    }

    public override Tuple<double, double> Invoke(CFEngineObject obj) {
        Tuple<double, double> position = obj.GetKernelObject.position;
        double y = position.Item2;
        double x = position.Item1;
        if (is_cols) {
            return new Tuple<double, double>(y, x);
        }
        return new Tuple<double, double>(x, y);
    }
}

/// <summary>
/// Checks that a row's pads mirror around middle_line on GetXY's first coordinate, pairing pads
/// from both ends inward, starting at index first.
/// </summary>
[Serializable]
internal sealed class RowCenterSymmetry : OptimizedClosures.FSharpFunc<FSharpList<CFEngineObject>, int, bool> {
    public FSharpFunc<CFEngineObject, Tuple<double, double>> GetXY;
    public double middle_line;

    internal RowCenterSymmetry(FSharpFunc<CFEngineObject, Tuple<double, double>> GetXY, double middle_line) {
        this.GetXY = GetXY;
        this.middle_line = middle_line;
    }

    public override bool Invoke(FSharpList<CFEngineObject> row, int first) {
        while (true) {
            // last is the mirror index of first; once it falls below first every pair has been
            // checked. An empty row returns true at once because last starts at -1.
            int last = ListModule.Length<CFEngineObject>(row) - 1 - first;
            if (last < first) {
                return true;
            }
            Tuple<double, double> firstXY = GetXY.Invoke(row[first]);
            Tuple<double, double> lastXY = GetXY.Invoke(row[last]);
            // The signed distances on each side must match: with middle_line 5, a first pad at 2
            // gives -3 and a last pad at 8 gives 5 - 8 = -3. With an odd count the middle pad is
            // paired with itself and passes only when it lies on the line.
            double firstOffset = firstXY.Item1 - middle_line;
            double lastOffset = middle_line - lastXY.Item1;
            if (!FGLOBAL.NumUtils.IsCoorEqual(firstOffset, lastOffset)) {
                return false;
            }
            first = first + 1;
        }
    }
}

/// <summary>
/// Requires every row to pass RowCenterSymmetry from index 0 against the same middle_line. It stops
/// at the first failing row and returns true for an empty list.
/// </summary>
[Serializable]
internal sealed class RowsCenterSymmetry : FSharpFunc<FSharpList<FSharpList<CFEngineObject>>, bool> {
    public FSharpFunc<CFEngineObject, Tuple<double, double>> GetXY;
    public double middle_line;

    internal RowsCenterSymmetry(FSharpFunc<CFEngineObject, Tuple<double, double>> GetXY, double middle_line) {
        this.GetXY = GetXY;
        this.middle_line = middle_line;
    }

    public override bool Invoke(FSharpList<FSharpList<CFEngineObject>> rows) {
        while (true) {
            FSharpFunc<FSharpList<CFEngineObject>, FSharpFunc<int, bool>> rowSymmetric = new RowCenterSymmetry(GetXY, middle_line);
            if (rows.IsEmpty) {
                return true;
            }
            if (!FSharpFunc<FSharpList<CFEngineObject>, int>.InvokeFast<bool>(rowSymmetric, rows[0], 0)) {
                return false;
            }
            rows = ListModule.Tail<FSharpList<CFEngineObject>>(rows);
        }
    }
}

}

}
