/*
 * Provides two operations on connect points. TryToRemoveHangingTraces hands a point and line to
 * HangingTraceRemover, which deletes a chain of deletable lines. GetAngleBetweenLines measures the
 * angle at a joint from the far ends of two lines. FinalizeFixAcuteAngle moves an end of three
 * traces to one new point, checks the third line first, and rolls back through the undo position
 * if that check fails.
 */
namespace FENGINE;

using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using static Microsoft.FSharp.Collections.ListModule;

using FGLOBAL;
using FKERNEL;
using Footprints;
using static FGLOBAL.GEOMUTILS;
using static FGLOBAL.GEOMCALC;
using static FGLOBAL.GEOMCALCMISC;
using static FGLOBAL.NumUtils;
using static FGLOBAL.NUMTRANS;

public partial class CFLayoutImprover
{
    //
    // Will remove hanging traces connected at the point
    //
    public bool TryToRemoveHangingTraces(
        CFConnectPoint conn_point,
        CFKernel1DLine line)
    {
        // Returns true when the walk ends at the line it was given and false when no further line
        // is found; lines deleted on the way are not restored here.
        return new ImproverClosures.HangingTraceRemover(this).Invoke(Tuple.Create(conn_point,line))
                ;
    }

    /// <summary>
    /// Expects both lines to have an end at point_b. NearestEndpointSelector picks each line's
    /// other end, and the angle is taken at point_b between those far ends; ComboAngleChecker
    /// compares the result with 90 and 180, so it is in degrees.
    /// </summary>
    internal double GetAngleBetweenLines(
        CFKernel1DLine line_a,
        CFKernel1DLine line_b,
        Tuple<double, double> point_b)
    {
        FSharpFunc<CFKernel1DLine, Tuple<double, double>> GetOtherPoint =
            new ImproverClosures.NearestEndpointSelector(this, point_b);
        var A = GetOtherPoint.Invoke(line_a);
        var C = GetOtherPoint.Invoke(line_b);
        return GetTriangleAngleAtPoint2(A, point_b, C);
    }

    /// <summary>
    /// Each of the three lines must wrap a CFEngineTrace, or the casts below throw.
    /// </summary>
    internal void FinalizeFixAcuteAngle(
        CFKernel1DLine line_a,
        CFKernel1DLine line_b,
        CFKernel1DLine line_c,
        CFConnectPoint conn_point)
    {
        var B = conn_point.position;
        // EndpointSelector matches B by exact equality, so a line whose position differs from B
        // even slightly yields its position rather than its end.
        FSharpFunc<CFKernel1DLine, Tuple<double, double>> GetOtherPoint =
            new ImproverClosures.EndpointSelector(B);
        Tuple<Tuple<double, double>, Tuple<double, double>, Tuple<double, double>> tupled = new Tuple<Tuple<double, double>,
                                                                                                      Tuple<double, double>,
                                                                                                      Tuple<double, double>>(
                                                                                                          GetOtherPoint.Invoke(line_a),
                                                                                                          GetOtherPoint.Invoke(line_b),
                                                                                                          GetOtherPoint.Invoke(line_c));
        // D, A and C are the far ends of line_a, line_b and line_c; the tuple is unpacked from
        // last to first.
        Tuple<double, double> C = tupled.Item3;
        Tuple<double, double> A = tupled.Item2;
        Tuple<double, double> D = tupled.Item1;
        // Indices into lines and traces2: i is line_a, j is line_b, k is line_c.
        Tuple<int, int, int> combos = new Tuple<int, int, int>(0, 1, 2);
        int k = combos.Item3;
        int j = combos.Item2;
        int i = combos.Item1;
        FSharpList<CFKernel1DLine> lines =
            FSharpList<CFKernel1DLine>.Cons(line_a,
                                            FSharpList<CFKernel1DLine>.Cons(line_b,
                                                                            FSharpList<CFKernel1DLine>.Cons(line_c,
                                                                                                            FSharpList<CFKernel1DLine>.Empty)));

        FSharpList<CFEngineTrace> traces2;

        {
            ListCollector<CFEngineTrace> traceCollector;
            traceCollector = new ListCollector<CFEngineTrace>();

            FSharpList<CFKernel1DLine> remainingLines = lines;

            // The loop runs while the tail is non-null; the empty list's tail is null, so all
            // three elements are visited and traces2[n] matches lines[n].
            if (remainingLines.TailOrNull is FSharpList<CFKernel1DLine> rst)
            {
                do
                {
                    CFKernel1DLine n = remainingLines.HeadOrDefault;
                    CFEngineTrace res = (CFEngineTrace)n.GetEngineObject();
                    traceCollector.Add(res);
                    remainingLines = rst;
                    rst = remainingLines.TailOrNull;
                }
                while (rst is not null);
            }

            traces2 = traceCollector.Close();
        }
        // The new joint position, derived by GetPointOnStraightNearestToPoint from D with A and C;
        // every trace is moved to this point.
        var BTomiddle = GetPointOnStraightNearestToPoint(D,
                                                         A,
                                                         C);
        FSharpList<nint> groups;

        {
            ListCollector<nint> groupCollector;
            groupCollector = new ListCollector<nint>();

            FSharpList<CFEngineTrace> remainingTraces = traces2;

            if (remainingTraces.TailOrNull is FSharpList<CFEngineTrace> rstTraces)
            {
                do
                {
                    CFEngineTrace trace = remainingTraces.HeadOrDefault;
                    groupCollector.Add(trace.GetIntersectionGroupPtr());
                    remainingTraces = rstTraces;
                    rstTraces = remainingTraces.TailOrNull;
                }
                while (rstTraces is not null);
            }

            groups = groupCollector.Close();
        }
        // Folding from nullptr yields the first group that is not nullptr, e.g. [nullptr, g1, g2]
        // gives g1; it stays nullptr if every trace reports nullptr.
        var mygroup = Fold<nint, nint>(new ImproverClosures.FirstNonNullSelector(this), nullptr, groups);
        // Taken before any trace moves, so UndoChanges can roll back the line_c move.
        IntPtr undo_pos = this.GetUndoPos();
        FSharpFunc<int, Unit> MoveLines =
            new ImproverClosures.TraceParamSetter(this, conn_point, lines, traces2, BTomiddle);
        // line_c moves alone first, so the violation check sees only its change and line_a and
        // line_b stay untouched if it fails.
        MoveLines.Invoke(k);
        if (this.IsGapOrIntersectViolation(line_c, mygroup))
        {
            // revert
            this.UndoChanges(undo_pos);

            return;
        }
        // Reached only after line_c passes; the new positions of line_a and line_b are not checked
        // here.
        MoveLines.Invoke(i);
        MoveLines.Invoke(j);
    }


}
