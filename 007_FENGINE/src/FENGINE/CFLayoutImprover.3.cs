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
        /// Returns whatever the chain remover reports for this point and line pair.
        /// </summary>
        public bool TryToRemoveHangingTraces(CFConnectPoint conn_point, CFKernel1DLine line)
        {
            FSharpFunc<Tuple<CFConnectPoint, CFKernel1DLine>, bool> try_remove = new LayoutHelpers.TryRemoveChain(this);
            return try_remove.Invoke(new Tuple<CFConnectPoint, CFKernel1DLine>(conn_point, line));
        }

        public void FixAcuteAngle(CFConnectPoint conn_point)
        {
            // Collects the lines meeting at the connect point; the fix proceeds only when exactly
            // three remain.
            FSharpList<CFKernel1DLine> freeLines = SeqModule.ToList<CFKernel1DLine>(new LayoutHelpers.PointConnectedLines(conn_point, null, 0, null));
            FSharpFunc<Tuple<Tuple<int, int, int>, bool>, FSharpFunc<Tuple<int, int, int>, Tuple<Tuple<int, int, int>, bool>>> check_combo = new LayoutHelpers.AngleComboChecker(this, conn_point, freeLines);
            // Starts from true and folds the non-zero filter over all three lines, so one failing
            // line cancels the fix.
            bool all_lines_valid = ListModule.Fold<CFKernel1DLine, bool>(LayoutHelpers.NonZeroLineFilter.Instance, true, freeLines);
            // Junctions tied to a key point or pad are never moved.
            if ((freeLines.Length == 3) && all_lines_valid && (!IsKeyPointOrPadConnected(conn_point, false)))
            {
                // All six orderings of the three line indices are tried; the checker picks which
                // line goes in which role.
                FSharpList<Tuple<int, int, int>> combos = ListModule.OfArray(new[] {
                    new Tuple<int, int, int>(0, 1, 2),
                    new Tuple<int, int, int>(1, 0, 2),
                    new Tuple<int, int, int>(1, 2, 0),
                    new Tuple<int, int, int>(2, 0, 1),
                    new Tuple<int, int, int>(2, 1, 0),
                    new Tuple<int, int, int>(0, 2, 1)});
                // Seeded with (0,1,2) and false; FinalizeFixAcuteAngle runs only if some
                // combination sets the flag.
                Tuple<Tuple<int, int, int>, bool> acc = ListModule.Fold(check_combo, new Tuple<Tuple<int, int, int>, bool>(new Tuple<int, int, int>(0, 1, 2), false), combos);
                if (acc.Item2)
                    FinalizeFixAcuteAngle(freeLines[acc.Item1.Item1], freeLines[acc.Item1.Item2], freeLines[acc.Item1.Item3], conn_point);
            }
        }

        internal double GetAngleBetweenLines(CFKernel1DLine line_a, CFKernel1DLine line_b, Tuple<double, double> point_b)
        {
            // Takes the far end of each line, so the angle is measured at point_b between the two
            // outer endpoints.
            Func<CFKernel1DLine, Tuple<double, double>> get_not_equal = (((CFKernel1DLine line) => { return line.GetPointNotEqual(point_b); }));
            Tuple<double, double> pointA = get_not_equal(line_a),
                                  pointC = get_not_equal(line_b);
            return GEOMCALC.GetTriangleAngleAtPoint2(pointA, point_b, pointC);
        }

        internal void FinalizeFixAcuteAngle(CFKernel1DLine line_a, CFKernel1DLine line_b, CFKernel1DLine line_c, CFConnectPoint conn_point)
        {
            Tuple<double, double> conn_point_position = conn_point.position;
            Func<CFKernel1DLine, Tuple<double, double>> get_position = (line) => line.GetPointNotEqual(conn_point_position);
            Tuple<Tuple<double, double>, Tuple<double, double>, Tuple<double, double>> cortage = new Tuple<Tuple<double, double>, Tuple<double, double>, Tuple<double, double>>(get_position(line_a), get_position(line_b), get_position(line_c));
            // The far points come in reverse order: line_c gives pointA and line_a gives pointC.
            Tuple<double, double> pointA = cortage.Item3, pointB = cortage.Item2, pointC = cortage.Item1;
            Tuple<int, int, int> cortege = new Tuple<int, int, int>(0, 1, 2);
            int number_2 = cortege.Item3, number_1 = cortege.Item2, number_0 = cortege.Item1;
            FSharpList<CFKernel1DLine> lines = FSharpList<CFKernel1DLine>.Cons(line_a, FSharpList<CFKernel1DLine>.Cons(line_b, FSharpList<CFKernel1DLine>.Cons(line_c, FSharpList<CFKernel1DLine>.Empty)));
            FSharpList<CFEngineTrace> traces_to_delete = SeqModule.ToList(from tr in lines where tr.net_line != null && tr.net_line is CFEngineTrace select (CFEngineTrace)(tr.net_line));
            // The new junction is the point nearest to pointC on the straight through pointB and
            // pointA.
            Tuple<double, double> bisectors_point = GEOMCALC.GetPointOnStraightNearestToPoint(pointC, pointB, pointA);
            FSharpList<nint> undo_pointers = SeqModule.ToList<nint>(new LayoutHelpers.IntersectionGroupSequence(traces_to_delete, null, 0, default(nint)));
            // Keeps one non-null undo pointer from the intersection groups, or nullptr when none
            // is found.
            nint undo_pointer = ListModule.Fold<nint, nint>(new LayoutHelpers.NonNullPicker(this), nullptr, undo_pointers);
            // The undo position is taken before any change so that the rollback restores the whole
            // fix.
            nint undo_position = GetUndoPos();
            FSharpFunc<int, Unit> do_when_ok_and_delete = new LayoutHelpers.ConnectorTraceUpdater(this, conn_point, lines, traces_to_delete, bisectors_point);
            // Only line_c is updated first; its check decides whether the other two lines change
            // at all.
            do_when_ok_and_delete.Invoke(number_2);
            if (IsGapOrIntersectViolation(line_c, undo_pointer))
            {
                // Rolls back to the saved position and leaves lines a and b untouched.
                UndoChanges(undo_position);
                return;
            }

            do_when_ok_and_delete.Invoke(number_0);
            do_when_ok_and_delete.Invoke(number_1);
        }
    }
}
