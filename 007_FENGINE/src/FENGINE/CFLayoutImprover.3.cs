/*
 * Adjusts routed layout around a connection point by removing hanging traces and straightening
 * acute three-way junctions. The host engine supplies a handle and callbacks at construction. Each
 * internal wrapper forwards that handle plus the native handle of the line, trace or point to the
 * matching callback, so geometry checks, trace deletion and undo stay with the host. FixAcuteAngle
 * looks for a usable order of the three lines meeting at a point. FinalizeFixAcuteAngle then moves
 * the junction, using the host's undo position to roll back when the first moved line breaks a gap
 * or intersection rule.
 */
using System;
using System.Linq;
using FGLOBAL;
using FKERNEL;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using DesignRuleChecks;

namespace FENGINE
{
    [Serializable]
    public partial class CFLayoutImprover
    {
        internal UndoChangesDelegate undo_changes;
        internal nint nstub;
        internal IsLineCloseToBoardContourDelegate is_line_close_to_board_contour;
        internal IsKeyPointOrPadConnectedDelegate is_key_point_or_pad_connected;
        internal IsIllegalToSimplifyDelegate is_illegal_to_simplify;
        internal IsGapOrIntersecViolationDelegate is_gapintersect_violation;
        internal IsAddedByRouterDelegate is_added_by_router;
        internal GetUndoPosDelegate get_undo_pos;
        internal DeleteTraceDelegate delete_trace;
        internal AddToInvolvedTracesDelegate add_to_involved_traces;
        internal double EPSILON_DIST;
        internal double BOARD_CONTOUR_CLOSENESS;
        internal Tuple<double, double> NullPoint;
        internal nint nullptr;

        /// <summary>
        /// The host engine passes its handle (given back to every callback) and its callbacks.
        /// </summary>
        public CFLayoutImprover(nint nstub, IsIllegalToSimplifyDelegate is_illegal_to_simplify, IsLineCloseToBoardContourDelegate is_line_close_to_board_contour, IsAddedByRouterDelegate is_added_by_router, IsKeyPointOrPadConnectedDelegate is_key_point_or_pad_connected, AddToInvolvedTracesDelegate add_to_involved_traces, DeleteTraceDelegate delete_trace, GetUndoPosDelegate get_undo_pos, UndoChangesDelegate undo_changes, IsGapOrIntersecViolationDelegate is_gapintersect_violation)
        {
            this.nstub = nstub;
            this.is_illegal_to_simplify = is_illegal_to_simplify;
            this.is_line_close_to_board_contour = is_line_close_to_board_contour;
            this.is_added_by_router = is_added_by_router;
            this.is_key_point_or_pad_connected = is_key_point_or_pad_connected;
            this.add_to_involved_traces = add_to_involved_traces;
            this.delete_trace = delete_trace;
            this.get_undo_pos = get_undo_pos;
            this.undo_changes = undo_changes;
            this.is_gapintersect_violation = is_gapintersect_violation;
            // Coordinate tolerance taken from the shared numeric utilities and kept as this
            // improver's distance epsilon.
            EPSILON_DIST = NumUtils.COOR_TOLERANCE;
            // One millimetre converted to native units; this distance is passed to the
            // board-contour callback as the closeness threshold.
            BOARD_CONTOUR_CLOSENESS = mm.to_native(1.0);
            NullPoint = new Tuple<double, double>(0.0, 0.0);
            nullptr = IntPtr.Zero;
        }

        internal bool IsIllegalToSimplify(CFKernel1DLine line)
        {
            return is_illegal_to_simplify(nstub, line.GetEngineObject().nthis);
        }

        internal bool IsLineCloseToBoardContour(CFKernel1DLine line)
        {
            return is_line_close_to_board_contour(nstub, line.GetEngineObject().nthis, BOARD_CONTOUR_CLOSENESS);
        }

        internal bool IsAddedByRouter(CFKernel1DLine line)
        {
            return is_added_by_router(nstub, line.GetEngineObject().nthis);
        }

        internal bool IsKeyPointOrPadConnected(CFConnectPoint conn_point, bool padsOnly)
        {
            return is_key_point_or_pad_connected(nstub, conn_point.nthis, padsOnly);
        }

        internal void AddToInvolvedTraces(CFEngineTrace trace)
        {
            add_to_involved_traces(nstub, trace.nthis);
        }

        internal void DeleteTrace(CFEngineTrace trace)
        {
            delete_trace(nstub, trace.nthis);
        }

        internal nint GetUndoPos()
        {
            return get_undo_pos(nstub);
        }

        internal void UndoChanges(nint undo_pos)
        {
            undo_changes(nstub, undo_pos);
        }

        internal bool IsGapOrIntersectViolation(CFKernel1DLine line, nint group)
        {
            return is_gapintersect_violation(nstub, line.GetEngineObject().nthis, group);
        }

        public bool TryToRemoveHangingTraces(CFConnectPoint conn_point, CFKernel1DLine line)
        {
            // Builds the chain-removal function over this improver, so it can reach the host
            // callbacks, and applies it to the point and line pair; its boolean result is returned
            // unchanged.
            FSharpFunc<Tuple<CFConnectPoint, CFKernel1DLine>, bool> try_remove = new LayoutHelpers.TryRemoveChain(this);
            return try_remove.Invoke(new Tuple<CFConnectPoint, CFKernel1DLine>(conn_point, line));
        }

        public void FixAcuteAngle(CFConnectPoint conn_point)
        {
            // Collects every line connected at the point; the fix below only proceeds when there
            // are exactly three of them.
            FSharpList<CFKernel1DLine> freeLines = SeqModule.ToList<CFKernel1DLine>(new LayoutHelpers.PointConnectedLines(conn_point, null, 0, null));
            FSharpFunc<Tuple<Tuple<int, int, int>, bool>, FSharpFunc<Tuple<int, int, int>, Tuple<Tuple<int, int, int>, bool>>> check_combo = new LayoutHelpers.AngleComboChecker(this, conn_point, freeLines);
            // Folds from true with the non-zero-line filter, so a line the filter rejects leaves
            // the result false.
            bool all_lines_valid = ListModule.Fold<CFKernel1DLine, bool>(LayoutHelpers.NonZeroLineFilter.Instance, true, freeLines);
            // Points that are key points or pad-connected (padsOnly false) are left unchanged.
            if ((freeLines.Length == 3) && all_lines_valid && (!IsKeyPointOrPadConnected(conn_point, false)))
            {
                // All six orderings of the three line indices, so each line can be tried in each
                // role.
                FSharpList<Tuple<int, int, int>> combos = ListModule.OfArray(new[] {
                    new Tuple<int, int, int>(0, 1, 2),
                    new Tuple<int, int, int>(1, 0, 2),
                    new Tuple<int, int, int>(1, 2, 0),
                    new Tuple<int, int, int>(2, 0, 1),
                    new Tuple<int, int, int>(2, 1, 0),
                    new Tuple<int, int, int>(0, 2, 1)});
                // The fold starts from order (0,1,2) with false; Item2 tells whether the checker
                // accepted an order and Item1 holds the order that is then passed to
                // FinalizeFixAcuteAngle.
                Tuple<Tuple<int, int, int>, bool> acc = ListModule.Fold(check_combo, new Tuple<Tuple<int, int, int>, bool>(new Tuple<int, int, int>(0, 1, 2), false), combos);
                if (acc.Item2)
                    FinalizeFixAcuteAngle(freeLines[acc.Item1.Item1], freeLines[acc.Item1.Item2], freeLines[acc.Item1.Item3], conn_point);
            }
        }

        internal double GetAngleBetweenLines(CFKernel1DLine line_a, CFKernel1DLine line_b, Tuple<double, double> point_b)
        {
            // For each line, picks its endpoint that differs from point_b, i.e. its far end when
            // point_b is the shared vertex.
            Func<CFKernel1DLine, Tuple<double, double>> get_not_equal = (((CFKernel1DLine line) => { return line.GetPointNotEqual(point_b); }));
            Tuple<double, double> pointA = get_not_equal(line_a),
                                  pointC = get_not_equal(line_b);
            // Angle at point_b of the triangle formed by the two far ends and point_b.
            return GEOMCALC.GetTriangleAngleAtPoint2(pointA, point_b, pointC);
        }

        internal void FinalizeFixAcuteAngle(CFKernel1DLine line_a, CFKernel1DLine line_b, CFKernel1DLine line_c, CFConnectPoint conn_point)
        {
            // The far end of every line is taken relative to the current junction position, read
            // once before anything moves.
            Tuple<double, double> conn_point_position = conn_point.position;
            Func<CFKernel1DLine, Tuple<double, double>> get_position = (line) => line.GetPointNotEqual(conn_point_position);
            Tuple<Tuple<double, double>, Tuple<double, double>, Tuple<double, double>> farPoints = new Tuple<Tuple<double, double>, Tuple<double, double>, Tuple<double, double>>(get_position(line_a), get_position(line_b), get_position(line_c));
            // The far ends are assigned in reverse: pointA belongs to line_c, pointB to line_b and
            // pointC to line_a.
            Tuple<double, double> pointA = farPoints.Item3, pointB = farPoints.Item2, pointC = farPoints.Item1;
            Tuple<int, int, int> lineIndices = new Tuple<int, int, int>(0, 1, 2);
            // Indices into the lines list below: index_a 0 is line_a, index_b 1 is line_b and
            // index_c 2 is line_c.
            int index_c = lineIndices.Item3, index_b = lineIndices.Item2, index_a = lineIndices.Item1;
            FSharpList<CFKernel1DLine> lines = FSharpList<CFKernel1DLine>.Cons(line_a, FSharpList<CFKernel1DLine>.Cons(line_b, FSharpList<CFKernel1DLine>.Cons(line_c, FSharpList<CFKernel1DLine>.Empty)));
            // Only lines whose net_line is a CFEngineTrace are kept, so this list can hold fewer
            // than three traces.
            FSharpList<CFEngineTrace> line_traces = SeqModule.ToList(from tr in lines where tr.net_line != null && tr.net_line is CFEngineTrace select (CFEngineTrace)(tr.net_line));
            // The new junction is the point nearest to pointA (the far end of line_c) on the
            // straight through pointB and pointC, the run of line_b and line_a.
            Tuple<double, double> new_junction = GEOMCALC.GetPointOnStraightNearestToPoint(pointA, pointB, pointC);
            // Gathers the intersection groups of those traces; the value picked from them is what
            // the violation check for line_c receives.
            FSharpList<nint> intersection_groups = SeqModule.ToList<nint>(new LayoutHelpers.IntersectionGroupSequence(line_traces, null, 0, default(nint)));
            // Keeps one non-null pointer from the intersection groups, or nullptr when none
            // is found.
            nint intersection_group = ListModule.Fold<nint, nint>(new LayoutHelpers.NonNullPicker(this), nullptr, intersection_groups);
            // Recorded before any line is moved, so UndoChanges can roll back the line_c move when
            // it causes a violation.
            nint undo_position = GetUndoPos();
            FSharpFunc<int, Unit> move_line_end = new LayoutHelpers.ConnectorTraceUpdater(this, conn_point, lines, line_traces, new_junction);
            // line_c is moved to the new junction first and checked on its own before the other
            // two lines are touched.
            move_line_end.Invoke(index_c);
            if (IsGapOrIntersectViolation(line_c, intersection_group))
            {
                // Reverts to the recorded position and stops, so line_a and line_b keep their old
                // ends.
                UndoChanges(undo_position);
                return;
            }

            // With line_c accepted, the remaining two lines are moved to the same junction without
            // a further violation check.
            move_line_end.Invoke(index_a);
            move_line_end.Invoke(index_b);
        }
    }
}
