/*
 * Holds the shared state read by CFLayoutImprover's methods and closures: callback delegates for
 * undo, deletion, rule checks and trace bookkeeping, plus tolerances and marker values.
 */
namespace FENGINE;

using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using static Microsoft.FSharp.Collections.ListModule;

using FGLOBAL;
using FKERNEL;
using static FGLOBAL.GEOMUTILS;
using static FGLOBAL.GEOMCALC;
using static FGLOBAL.GEOMCALCMISC;
using static FGLOBAL.NumUtils;
using static FGLOBAL.NUMTRANS;

[Serializable]
public partial class CFLayoutImprover
{
    internal UndoChangesDelegate undo_changes;
    internal IntPtr nstub;
    
    internal IsLineCloseToBoardContourDelegate is_line_close_to_board_contour;
    internal IsKeyPointOrPadConnectedDelegate is_key_point_or_pad_connected;
    internal IsIllegalToSimplifyDelegate is_illegal_to_simplify;
    internal IsGapOrIntersecViolationDelegate is_gapintersect_violation;
    internal IsAddedByRouterDelegate is_added_by_router;
    internal GetUndoPosDelegate get_undo_pos;
    internal DeleteTraceDelegate delete_trace;
    internal AddToInvolvedTracesDelegate add_to_involved_traces;

    /// <summary>
    /// Distance under which NearestEndpointSelector treats a line's position as lying at the joint
    /// point.
    /// </summary>
    internal double EPSILON_DIST;
    internal double BOARD_CONTOUR_CLOSENESS;
    /// <summary>
    /// Given by TraceParamSetter as the SetParam argument that does not receive the new point.
    /// </summary>
    internal Tuple<double, double> NullPoint;
    /// <summary>
    /// Seed and "no group" marker when FinalizeFixAcuteAngle folds the intersection group pointers.
    /// </summary>
    internal IntPtr nullptr;
}
