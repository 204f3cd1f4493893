/*
 * Supplies the function objects that CFLayoutImprover passes around as F# closures.
 * HangingTraceRemover drives hanging-trace removal: it asks HangingLineFinder, filtered by
 * LineDeletableFilter, for the next line and deletes it with DeleteHangingLine. ComboAngleChecker
 * and NonZeroLengthCheck are fold steps that test line triples and lengths; the angles come from
 * GetAngleBetweenLines, which picks far endpoints with NearestEndpointSelector. EndpointSelector,
 * FirstNonNullSelector and TraceParamSetter serve FinalizeFixAcuteAngle as it moves three traces
 * to a new point. Most of them hold the improver and call its checks and edit methods.
 */
namespace Footprints;

using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using static Microsoft.FSharp.Collections.ListModule;
using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;



using FGLOBAL;
using FGLOBAL.UserStuff;
using FKERNEL;
using static FGLOBAL.GEOMUTILS;
using static FGLOBAL.GEOMCALC;
using static FGLOBAL.GEOMCALCMISC;
using static FGLOBAL.NumUtils;
using static FGLOBAL.NUMTRANS;
using FENGINE;

internal static partial class ImproverClosures
{
    /// <summary>
    /// A line counts as deletable only if all three improver checks pass: not illegal to simplify,
    /// not close to the board contour, and not added by the router; any one objection keeps it.
    /// </summary>
    [Serializable]
    internal sealed class LineDeletableFilter : FSharpFunc<CFKernel1DLine, bool>
    {
        public FENGINE.CFLayoutImprover x = default;

        [System.Diagnostics.DebuggerNonUserCode]
        internal LineDeletableFilter(FENGINE.CFLayoutImprover x)
        {
            this.x = x;
        }


        public override bool Invoke(CFKernel1DLine ln)
        {
            if (!x.IsIllegalToSimplify(ln) &&
                !x.IsLineCloseToBoardContour(ln) &&
                !x.IsAddedByRouter(ln))
            {
                return true;
            }
            return false;
        }
    }


    [Serializable]
    internal sealed partial class HangingLineFinder : FSharpFunc<Tuple<CFConnectPoint, CFKernel1DLine>, FSharpOption<CFKernel1DLine>>
    {
        public FENGINE.CFLayoutImprover x = default;

        /// <summary>
        /// Deletability predicate; HangingTraceRemover supplies a LineDeletableFilter.
        /// </summary>
        public FSharpFunc<CFKernel1DLine, bool> CanDelete = default;

        [System.Diagnostics.DebuggerNonUserCode]
        internal HangingLineFinder(FENGINE.CFLayoutImprover x, FSharpFunc<CFKernel1DLine, bool> CanDelete)
        {
            this.x = x;
            this.CanDelete = CanDelete;
        }
    }


    /// <summary>
    /// Records the line's trace as involved, then deletes it; the line's engine object must be a
    /// CFEngineTrace or the cast throws.
    /// </summary>
    [Serializable]
    internal sealed class DeleteHangingLine : FSharpFunc<CFKernel1DLine, Unit>
    {
        public FENGINE.CFLayoutImprover x = default;

        [System.Diagnostics.DebuggerNonUserCode]
        internal DeleteHangingLine(FENGINE.CFLayoutImprover x)
        {
            this.x = x;
        }


        public override Unit Invoke(CFKernel1DLine hang_line)
        {
            CFEngineTrace castToTrace = (CFEngineTrace)hang_line.GetEngineObject();
            x.AddToInvolvedTraces(castToTrace);
            x.DeleteTrace(castToTrace);
            return null;
        }
    }


    /// <summary>
    /// Walks from a connect point along a chain of lines, deleting each line the finder returns.
    /// </summary>
    [Serializable]
    internal sealed class HangingTraceRemover : FSharpFunc<Tuple<CFConnectPoint, CFKernel1DLine>, bool>
    {
        public FENGINE.CFLayoutImprover x = default;

        [System.Diagnostics.DebuggerNonUserCode]
        internal HangingTraceRemover(FENGINE.CFLayoutImprover x)
        {
            this.x = x;
        }

        public override bool Invoke(Tuple<CFConnectPoint, CFKernel1DLine> tupledArg)
        {
            // Each pass rebuilds the helpers and either returns or advances tupledArg to the next
            // point and line.
            while (true)
            {
                CFConnectPoint conn_point = tupledArg.Item1;
                CFKernel1DLine line = tupledArg.Item2;
                FSharpFunc<CFKernel1DLine, bool> CanDelete = new ImproverClosures.LineDeletableFilter(x);
                FSharpFunc<Tuple<CFConnectPoint, CFKernel1DLine>, FSharpOption<CFKernel1DLine>> GetNext = new ImproverClosures.HangingLineFinder(x, CanDelete);
                FSharpFunc<CFKernel1DLine, Unit> DeleteHanger = new ImproverClosures.DeleteHangingLine(x);
                FSharpOption<CFKernel1DLine> nextLine = GetNext.Invoke(new Tuple<CFConnectPoint, CFKernel1DLine>(conn_point, line));
                if (nextLine != null)
                {
                    FSharpOption<CFKernel1DLine> hang_conn_point = nextLine;
                    CFKernel1DLine hang_line = hang_conn_point.Value;
                    // If the finder returns the very line it was given, that line is deleted and
                    // the walk ends with true.
                    bool isJoint = GenericEqualityIntrinsic<CFKernel1DLine>(hang_line, line) ? true : false;
                    {
                        DeleteHanger.Invoke(hang_line);
                        if (!isJoint)
                        {
                            // Continue from the far end of the deleted line: the next search
                            // starts at its other point, with the deleted line as the reference.
                            conn_point = hang_conn_point.Value.GetOtherPoint(conn_point);
                            tupledArg = new Tuple<CFConnectPoint, CFKernel1DLine>(conn_point, hang_line);
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    // No further line yields false, even when earlier passes already deleted
                    // lines.
                    return false;
                }
            }
        }
    }


    /// <summary>
    /// Fold step over index triples (i, j, k) into lines. It finds the first triple in which line_a
    /// and line_b leave the joint in nearly opposite directions and line_c's projection onto a base
    /// line is non-zero and shorter than that base line. Once found is true, every later combo is
    /// skipped and the found combo is carried through.
    /// </summary>
    [Serializable]
    internal sealed class ComboAngleChecker : OptimizedClosures.FSharpFunc<Tuple<Tuple<int, int, int>, bool>, Tuple<int, int, int>, Tuple<Tuple<int, int, int>, bool>>
    {
        public FENGINE.CFLayoutImprover x = default;

        public FKERNEL.CFConnectPoint conn_point = default;

        public FSharpList<CFKernel1DLine> lines = default;

        [System.Diagnostics.DebuggerNonUserCode]
        internal ComboAngleChecker(FENGINE.CFLayoutImprover x, FKERNEL.CFConnectPoint conn_point, FSharpList<CFKernel1DLine> lines)
        {
            this.x = x;
            this.conn_point = conn_point;
            this.lines = lines;
        }

        public override Tuple<Tuple<int, int, int>, bool> Invoke(Tuple<Tuple<int, int, int>, bool> tupledArg, Tuple<int, int, int> combo)
        {
            Tuple<int, int, int> found_combo = tupledArg.Item1;
            bool found = tupledArg.Item2;
            double EPSILON_ANGLE = 0.5;
            // Result for a rejected combo; found stays false and the combo is only a placeholder.
            Tuple<Tuple<int, int, int>, bool> DEFVAL = new Tuple<Tuple<int, int, int>, bool>(combo, false);
            if (found)
            {
                return new Tuple<Tuple<int, int, int>, bool>(found_combo, true);
            }
            else
            {
                Tuple<int, int, int> indices = combo;
                int k = indices.Item3;
                int j = indices.Item2;
                int i = indices.Item1;
                Tuple<CFKernel1DLine, CFKernel1DLine, CFKernel1DLine> tupled = new Tuple<CFKernel1DLine, CFKernel1DLine, CFKernel1DLine>(lines[i], lines[j], lines[k]);
                CFKernel1DLine line_c = tupled.Item3;
                CFKernel1DLine line_b = tupled.Item2;
                CFKernel1DLine line_a = tupled.Item1;
                double angle_other =
                    this.x.GetAngleBetweenLines(line_a,
                                                line_b,
                                                this.conn_point.position);
                double angle_b =
                    this.x.GetAngleBetweenLines(line_a,
                                                line_c,
                                                this.conn_point.position);

                double angle_c =
                    this.x.GetAngleBetweenLines(line_b,
                                                line_c,
                                                this.conn_point.position);

                // An angle within 0.5 degree of 180 means line_a and line_b are nearly collinear
                // through the joint.
                if (Math.Abs(angle_other - 180.0) < EPSILON_ANGLE)
                {
                    Tuple<CFKernel1DLine, double> tupled_2;

                    // The base line is line_a, using angle_b, when that angle is under 90 degrees;
                    // otherwise it is line_b, using angle_c.
                    if (angle_b < 90.0)
                    {
                        tupled_2 = new Tuple<CFKernel1DLine, double>(line_a, angle_b);
                    }
                    else
                    {
                        tupled_2 = new Tuple<CFKernel1DLine, double>(line_b, angle_c);
                    }

                    Tuple<CFKernel1DLine, double> tupled_3 = tupled_2;
                    CFKernel1DLine baseline = tupled_3.Item1;
                    double angle = tupled_3.Item2;
                    double dy = line_c.length * Math.Cos(angle * Math.PI / 180.0);
                    // A right angle (cos 90 = 0) makes dy zero and rejects the combo, as does a
                    // projection reaching or passing the base line's length.
                    if (!IsZero(dy) && dy < baseline.length)
                    {
                        return new Tuple<Tuple<int, int, int>, bool>(combo, true);
                    }
                    else
                    {
                        return DEFVAL;
                    }
                }
                else
                {
                    return DEFVAL;
                }
            }
        }
    }


    /// <summary>
    /// Fold step that forces the accumulator to false once any line has zero length by IsZero, so
    /// folding from true gives true only when every line is non-zero. Example: lengths 3, 0, 5 turn
    /// true into true, false, false.
    /// </summary>
    [Serializable]
    internal sealed class NonZeroLengthCheck : OptimizedClosures.FSharpFunc<bool, CFKernel1DLine, bool>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal NonZeroLengthCheck()
        {
        }


        public override bool Invoke(bool iszero, CFKernel1DLine line)
        {
            if (IsZero(line.length))
            {
                return false;
            }
            else
            {
                return iszero;
            }
        }


        /// <summary>
        /// Stateless, so one shared instance serves every fold.
        /// </summary>
        internal static readonly ImproverClosures.NonZeroLengthCheck Instance = new ImproverClosures.NonZeroLengthCheck();

    }


    [Serializable]
    internal sealed partial class NearestEndpointSelector : FSharpFunc<CFKernel1DLine, Tuple<double, double>>
    {
        /// <summary>
        /// Improver whose EPSILON_DIST sets the matching tolerance.
        /// </summary>
        [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FENGINE.CFLayoutImprover @this = default;

        /// <summary>
        /// Joint point: if a line's position lies within EPSILON_DIST of it, endd is returned;
        /// otherwise position is returned without checking endd.
        /// </summary>
        public Tuple<double, double> point_b = default;

        public override Tuple<double, double> Invoke(CFKernel1DLine line)
        {
            double dist = GetDistanceBetweenPoints(line.position, point_b);
            if (dist < this.@this.EPSILON_DIST)
            {
                return line.endd;
            }
            else
            {
                return line.position;
            }
        }
    }



    /// <summary>
    /// Returns the end of a line opposite Target, matching position by exact equality of both
    /// coordinates rather than by a tolerance.
    /// </summary>
    [Serializable]
    internal sealed class EndpointSelector : FSharpFunc<CFKernel1DLine, Tuple<double, double>>
    {
        public Tuple<double, double> Target = default;

        [System.Diagnostics.DebuggerNonUserCode]
        internal EndpointSelector(Tuple<double, double> B)
        {
            this.Target = B;
        }


        public override Tuple<double, double> Invoke(CFKernel1DLine line)
        {
            Tuple<double, double> a = line.position;

            Tuple<double, double> B = this.Target;
            if (GenericEqualityIntrinsic<Tuple<double, double>>(a, B))
            {
                return line.endd;
            }
            {
                return line.position;
            }
        }
    }

    [Serializable]
    internal sealed partial class FirstNonNullSelector : OptimizedClosures.FSharpFunc<nint, nint, nint>
    {
        /// <summary>
        /// Fold step over intersection group pointers, seeded with nullptr by
        /// FinalizeFixAcuteAngle.
        /// </summary>
        [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FENGINE.CFLayoutImprover @this = default;

        public override nint Invoke(nint result, nint curr)
        {
            // Keeps the first element that is not nullptr; until one is found, takes the current one.
            if (result == this.@this.nullptr)
            {
                return curr;
            }
            return result;
        }
    }



    [Serializable]
    internal sealed partial class TraceParamSetter : FSharpFunc<int, Unit>
    {
        /// <summary>
        /// Sets one endpoint argument of traces[x] to NewPoint, chosen from lines[x]; lines and
        /// traces must be index-aligned, as FinalizeFixAcuteAngle builds them.
        /// </summary>
        [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FENGINE.CFLayoutImprover @this = default;

        public FKERNEL.CFConnectPoint conn_point = default;

        public FSharpList<CFKernel1DLine> lines = default;

        public FSharpList<CFEngineTrace> traces = default;

        public Tuple<double, double> NewPoint = default;

        public override Unit Invoke(int x)
        {
            // When the line's connected point equals conn_point, NewPoint goes in SetParam's first
            // argument with the second-point flag; otherwise it goes in the second argument with
            // the first-point flag. NullPoint fills the other argument in both cases.
            if (GenericEqualityIntrinsic<CFConnectPoint>(lines[x].GetConnectedPoint(), conn_point))
            {
                traces[x].SetParam(this.NewPoint,
                                     this.@this.NullPoint,
                                     FSharpList<SetParamFlagEnumB>.Cons(SetParamFlagEnumB.EnumC_35_is_second_point,
                                                                        FSharpList<SetParamFlagEnumB>.Cons(SetParamFlagEnumB.enumA128,
                                                                                                           FSharpList<SetParamFlagEnumB>.Empty)));

                return null;
            }
            {
                traces[x].SetParam(this.@this.NullPoint,
                                     this.NewPoint,
                                     FSharpList<SetParamFlagEnumB>.Cons(SetParamFlagEnumB.EnumC_1_is_first_point,
                                                                        FSharpList<SetParamFlagEnumB>.Cons(SetParamFlagEnumB.enumA128,
                                                                                                           FSharpList<SetParamFlagEnumB>.Empty)));

                return null;
            }

        }
    }

}
