/*
 * Provides the function objects and lazy sequences a CFLayoutImprover uses to prune dangling trace
 * segments and to inspect the lines that meet at a connect point. TryRemoveChain ties three of
 * them together: DeadEndLineFinder walks from a point along a line to a free end,
 * LineRemovalFilter decides whether that last line may go, and HangLineRemover deletes its trace,
 * repeating until the start line is gone or nothing deletable is found. The sequence classes
 * lazily list the lines at a point, the traces behind a list of lines, and the intersection group
 * pointers of traces. The two-argument classes are fold steps over lists or index triples, and the
 * selectors pick which end of a line to use. Every helper reads or changes the layout only through
 * the CFLayoutImprover passed to its constructor.
 */
using System;
using FKERNEL;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using FGLOBAL;
using FENGINE;

namespace DesignRuleChecks
{
    /// <summary>
    /// Holds no state of its own; each nested class keeps the improver and any other inputs in
    /// public fields and does its work in Invoke or GenerateNext.
    /// </summary>
    internal static class LayoutHelpers
    {
        [Serializable]
        internal sealed class LineRemovalFilter : FSharpFunc<CFKernel1DLine, bool>
        {
            public CFLayoutImprover Improver;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal LineRemovalFilter(CFLayoutImprover improver)
            {
                this.Improver = improver;
            }
            /// <summary>
            /// Returns true when the line may be deleted. The checks run in order and stop at the
            /// first true: illegal to simplify, close to the board contour, added by the router;
            /// any of these keeps the line.
            /// </summary>
            public override bool Invoke(CFKernel1DLine line)
            {
                bool illegalOrNearContour;
                if (this.Improver.IsIllegalToSimplify(line))
                {
                    illegalOrNearContour = true;
                }
                else
                {
                    illegalOrNearContour = this.Improver.IsLineCloseToBoardContour(line);
                }
                bool mustKeep;
                if (illegalOrNearContour)
                {
                    mustKeep = true;
                }
                else
                {
                    mustKeep = this.Improver.IsAddedByRouter(line);
                }
                if (mustKeep)
                {
                    // A line that has to be kept gives false, so this predicate answers whether
                    // deletion is allowed.
                    return false;
                }
                return true;
            }
        }
        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class ConnectedLinesSequence : Microsoft.FSharp.Core.CompilerServices.GeneratedSequenceBase<CFKernel1DLine>
        {
            /// <summary>
            /// The connect point whose 1D lines are enumerated; set at construction and reused by
            /// GetFreshEnumerator.
            /// </summary>
            public CFConnectPoint other_end_point;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public IEnumerator<CFKernelObjectBase> @enum;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public int Position;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public CFKernel1DLine current;
            /// <summary>
            /// New instances start with a null enumerator, Position 0 and no current line; any
            /// other starting values would skip the lazy fetch in GenerateNext.
            /// </summary>
            public ConnectedLinesSequence(CFConnectPoint other_end_point, IEnumerator<CFKernelObjectBase> @enum, int position, CFKernel1DLine current)
            {
                this.other_end_point = other_end_point;
                this.@enum = @enum;
                this.Position = position;
                this.current = current;
            }
            /// <summary>
            /// Returns 1 when a new line is ready in current, which callers read through
            /// LastGenerated, and 0 when the sequence has ended; the ref parameter is never
            /// assigned.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<CFKernel1DLine> next)
            {
                // Once finished, every later call returns 0 without touching the point again.
                if (this.Position == 3)
                {
                    this.current = null;
                    return 0;
                }
                if (this.Position != 1)
                {
                    if (this.Position != 2)
                    {
                        // The connected lines are fetched only on the first step, so
                        // GetConnected1DLines runs when enumeration starts, not when the object is
                        // built.
                        this.@enum = ((IEnumerable<CFKernelObjectBase>)this.other_end_point.GetConnected1DLines()).GetEnumerator();
                        this.Position = 1;
                    }
                    if (this.@enum.MoveNext())
                    {
                        CFKernelObjectBase lineObject = this.@enum.Current;
                        this.Position = 2;
                        // Each connected kernel object is cast to CFKernel1DLine; an element of
                        // another type makes the cast fail.
                        this.current = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<CFKernel1DLine>(lineObject);
                        return 1;
                    }
                }
                // Reached when MoveNext reports no more items: the enumerator is disposed and
                // cleared so it is released exactly once.
                this.Position = 3;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFKernelObjectBase>>(this.@enum);
                this.@enum = null;
                this.current = null;
                return 0;
            }
            /// <summary>
            /// Ends an enumeration early. If an enumerator is open it is disposed, and the state
            /// goes to 3 in every case.
            /// </summary>
            public override void Close()
            {
                Exception ex = null;
                while (this.Position != 3)
                {
                    try
                    {
                        if (this.Position != 0)
                        {
                            // Position is set to 3 before Dispose so that a Dispose that throws
                            // still ends the loop; the exception is kept and rethrown after
                            // cleanup.
                            this.Position = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFKernelObjectBase>>(this.@enum);
                        }
                        this.Position = 3;
                        this.current = null;
                    }
                    catch (Exception caught)
                    {
                        // An object thrown that is not an Exception reaches here wrapped by the
                        // runtime; the wrapped object is taken out so the real value is rethrown.
                        object thrown = (caught is System.Runtime.CompilerServices.RuntimeWrappedException) ? ((System.Runtime.CompilerServices.RuntimeWrappedException)caught).WrappedException : caught;
                        ex = (Exception)thrown;
                    }
                }
                if (ex != null)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// True only in states 1 and 2, when an enumerator is open and Close has something to
            /// dispose.
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    int state = this.Position;
                    if (state == 0 || state == 3)
                    {
                        return false;
                    }
                    return true;
                }
            }
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override CFKernel1DLine LastGenerated
            {
                get
                {
                    return this.current;
                }
            }
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override IEnumerator<CFKernel1DLine> GetFreshEnumerator()
            {
                // Each new enumeration starts from state 0 with only the point, so it asks the
                // point for its connected lines again and sees the current connectivity.
                return new LayoutHelpers.ConnectedLinesSequence(this.other_end_point, null, 0, null);
            }
        }
        [Serializable]
        internal sealed class DeadEndLineFinder : FSharpFunc<Tuple<CFConnectPoint, CFKernel1DLine>, FSharpOption<CFKernel1DLine>>
        {
            public CFLayoutImprover Improver;
            public FSharpFunc<CFKernel1DLine, bool> CanDelete;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal DeadEndLineFinder(CFLayoutImprover improver, FSharpFunc<CFKernel1DLine, bool> CanDelete)
            {
                this.Improver = improver;
                this.CanDelete = CanDelete;
            }
            /// <summary>
            /// Walks from point along line through points that have exactly two lines until it
            /// reaches an end. It returns the last line when only that line meets the far point and
            /// CanDelete allows it, and None otherwise. Example: P-L1-Q with Q holding L1 and L2,
            /// then Q-L2-R with R holding only L2, gives Some(L2) if L2 is deletable.
            /// </summary>
            public override FSharpOption<CFKernel1DLine> Invoke(Tuple<CFConnectPoint, CFKernel1DLine> pointAndLine)
            {
                while (true)
                {
                    CFConnectPoint point = pointAndLine.Item1;
                    CFKernel1DLine line = pointAndLine.Item2;
                    CFConnectPoint otherPoint = line.GetOtherPoint(point);
                    // The lines at the far point are put in a list so they can be counted and
                    // indexed below.
                    FSharpList<CFKernel1DLine> other_end_lines = SeqModule.ToList<CFKernel1DLine>(new LayoutHelpers.ConnectedLinesSequence(otherPoint, null, 0, null));
                    int length = ListModule.Length<CFKernel1DLine>(other_end_lines);
                    // A key point or pad connection at the far end stops the walk with None,
                    // whatever the line count there, so such chains are never reported as dead
                    // ends.
                    if (this.Improver.IsKeyPointOrPadConnected(otherPoint, false))
                    {
                        return null;
                    }
                    // Only one line meets otherPoint, so the walked line ends there. CanDelete is
                    // checked on this last line only, not on the lines passed on the way.
                    if (length == 1)
                    {
                        if (this.CanDelete.Invoke(line))
                        {
                            return FSharpOption<CFKernel1DLine>.Some(line);
                        }
                        return null;
                    }
                    // Zero lines or three or more (a branch) both end the search with None.
                    if (length != 2)
                    {
                        return null;
                    }
                    // With exactly two lines at otherPoint, the one that is not the line just
                    // walked is taken next; equality is F# generic equality on the line objects.
                    CFKernel1DLine nextLine = (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<CFKernel1DLine>(line, other_end_lines[0])) ? other_end_lines[1] : other_end_lines[0];
                    pointAndLine = new Tuple<CFConnectPoint, CFKernel1DLine>(otherPoint, nextLine);
                }
            }
        }
        [Serializable]
        internal sealed class HangLineRemover : FSharpFunc<CFKernel1DLine, Unit>
        {
            public CFLayoutImprover Improver;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal HangLineRemover(CFLayoutImprover improver)
            {
                this.Improver = improver;
            }
            /// <summary>
            /// Gets the engine object behind the line as a CFEngineTrace, adds it to the improver's
            /// involved traces and then deletes it, in that order.
            /// </summary>
            public override Unit Invoke(CFKernel1DLine hang_line)
            {
                CFEngineTrace trace = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<CFEngineTrace>(hang_line.GetEngineObject());
                this.Improver.AddToInvolvedTraces(trace);
                this.Improver.DeleteTrace(trace);
                return null;
            }
        }
        [Serializable]
        internal sealed class TryRemoveChain : FSharpFunc<Tuple<CFConnectPoint, CFKernel1DLine>, bool>
        {
            public CFLayoutImprover Improver;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TryRemoveChain(CFLayoutImprover improver)
            {
                this.Improver = improver;
            }
            /// <summary>
            /// Removes the chain that starts at point along line one dead end at a time, from the
            /// far end back toward the start. Returns true once the start line itself has been
            /// deleted, and false as soon as no deletable dead end is found, which can happen after
            /// some lines are already gone.
            /// </summary>
            public override bool Invoke(Tuple<CFConnectPoint, CFKernel1DLine> pointAndLine)
            {
                while (true)
                {
                    CFConnectPoint point = pointAndLine.Item1;
                    CFKernel1DLine line = pointAndLine.Item2;
                    // The helper objects are rebuilt on each pass but hold only the improver, so
                    // every pass uses the same rules.
                    FSharpFunc<CFKernel1DLine, bool> canDelete = new LayoutHelpers.LineRemovalFilter(this.Improver);
                    FSharpFunc<Tuple<CFConnectPoint, CFKernel1DLine>, FSharpOption<CFKernel1DLine>> findDeadEnd = new LayoutHelpers.DeadEndLineFinder(this.Improver, canDelete);
                    FSharpFunc<CFKernel1DLine, Unit> removeLine = new LayoutHelpers.HangLineRemover(this.Improver);
                    FSharpOption<CFKernel1DLine> deadEnd = findDeadEnd.Invoke(new Tuple<CFConnectPoint, CFKernel1DLine>(point, line));
                    if (deadEnd == null)
                    {
                        break;
                    }
                    CFKernel1DLine deadEndLine = deadEnd.Value;
                    // Checked before the deletion, while deadEndLine and line can still be
                    // compared as live objects.
                    bool isStartLine = LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<CFKernel1DLine>(deadEndLine, line);
                    removeLine.Invoke(deadEndLine);
                    if (isStartLine)
                    {
                        return true;
                    }
                    // The search starts again from the original point and line, so each pass sees
                    // the layout after the last deletion. Example: for the chain L1-L2-L3 ending
                    // freely at L3, the passes remove L3, then L2, then L1, and then return true.
                    pointAndLine = new Tuple<CFConnectPoint, CFKernel1DLine>(point, line);
                }
                return false;
            }
        }
        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class PointConnectedLines : Microsoft.FSharp.Core.CompilerServices.GeneratedSequenceBase<CFKernel1DLine>
        {
            /// <summary>
            /// The connect point whose lines are listed; this class uses the same four-state scheme
            /// as ConnectedLinesSequence.
            /// </summary>
            public CFConnectPoint conn_point;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public IEnumerator<CFKernelObjectBase> @enum;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public int Position;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public CFKernel1DLine current;
            public PointConnectedLines(CFConnectPoint conn_point, IEnumerator<CFKernelObjectBase> @enum, int position, CFKernel1DLine current)
            {
                this.conn_point = conn_point;
                this.@enum = @enum;
                this.Position = position;
                this.current = current;
            }
            /// <summary>
            /// Yields each line connected to conn_point, fetching the list on the first step and
            /// disposing the enumerator when it runs out.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<CFKernel1DLine> next)
            {
                if (this.Position == 3)
                {
                    this.current = null;
                    return 0;
                }
                if (this.Position != 1)
                {
                    if (this.Position != 2)
                    {
                        this.@enum = ((IEnumerable<CFKernelObjectBase>)this.conn_point.GetConnected1DLines()).GetEnumerator();
                        this.Position = 1;
                    }
                    if (this.@enum.MoveNext())
                    {
                        CFKernelObjectBase lineObject = this.@enum.Current;
                        this.Position = 2;
                        this.current = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<CFKernel1DLine>(lineObject);
                        return 1;
                    }
                }
                this.Position = 3;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFKernelObjectBase>>(this.@enum);
                this.@enum = null;
                this.current = null;
                return 0;
            }
            /// <summary>
            /// Disposes an open enumerator and forces state 3, rethrowing any exception from
            /// Dispose only after the state is final.
            /// </summary>
            public override void Close()
            {
                Exception ex = null;
                while (this.Position != 3)
                {
                    try
                    {
                        if (this.Position != 0)
                        {
                            this.Position = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFKernelObjectBase>>(this.@enum);
                        }
                        this.Position = 3;
                        this.current = null;
                    }
                    catch (Exception caught)
                    {
                        object thrown = (caught is System.Runtime.CompilerServices.RuntimeWrappedException) ? ((System.Runtime.CompilerServices.RuntimeWrappedException)caught).WrappedException : caught;
                        ex = (Exception)thrown;
                    }
                }
                if (ex != null)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// Close has work to do only while an enumeration is open (state 1 or 2).
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    int state = this.Position;
                    if (state == 0 || state == 3)
                    {
                        return false;
                    }
                    return true;
                }
            }
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override CFKernel1DLine LastGenerated
            {
                get
                {
                    return this.current;
                }
            }
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override IEnumerator<CFKernel1DLine> GetFreshEnumerator()
            {
                // Restarts from state 0 so conn_point is queried again on each new enumeration.
                return new LayoutHelpers.PointConnectedLines(this.conn_point, null, 0, null);
            }
        }
        [Serializable]
        internal sealed class AngleComboChecker : OptimizedClosures.FSharpFunc<Tuple<Tuple<int, int, int>, bool>, Tuple<int, int, int>, Tuple<Tuple<int, int, int>, bool>>
        {
            public CFLayoutImprover Improver;
            public CFConnectPoint conn_point;
            public FSharpList<CFKernel1DLine> lines;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal AngleComboChecker(CFLayoutImprover improver, CFConnectPoint conn_point, FSharpList<CFKernel1DLine> lines)
            {
                this.Improver = improver;
                this.conn_point = conn_point;
                this.lines = lines;
            }
            /// <summary>
            /// Fold step over index triples into lines, all measured at conn_point. The state pairs
            /// a combo with a matched flag, and once a match is found it is carried through
            /// unchanged, so the first match wins.
            /// </summary>
            public override Tuple<Tuple<int, int, int>, bool> Invoke(Tuple<Tuple<int, int, int>, bool> state, Tuple<int, int, int> combo)
            {
                Tuple<int, int, int> matchedCombo = state.Item1;
                bool matched = state.Item2;
                // Allowed deviation in degrees when testing whether first and second form a
                // straight line through the point.
                double tol_degree = 0.5;
                Tuple<Tuple<int, int, int>, bool> result = new Tuple<Tuple<int, int, int>, bool>(combo, false);
                if (matched)
                {
                    return new Tuple<Tuple<int, int, int>, bool>(matchedCombo, true);
                }
                CFKernel1DLine first = this.lines[combo.Item1];
                CFKernel1DLine second = this.lines[combo.Item2];
                CFKernel1DLine third = this.lines[combo.Item3];
                double angleFirstSecond = this.Improver.GetAngleBetweenLines(first, second, this.conn_point.position);
                double angleFirstThird = this.Improver.GetAngleBetweenLines(first, third, this.conn_point.position);
                double angleSecondThird = this.Improver.GetAngleBetweenLines(second, third, this.conn_point.position);
                // First and second point in opposite directions, within 0.5 degree of 180.
                if (Math.Abs(angleFirstSecond - 180.0) < tol_degree)
                {
                    // The basis is whichever of first or second makes an acute angle with third.
                    // If angleFirstThird is 90 or more, second is used with its own angle to
                    // third.
                    Tuple<CFKernel1DLine, double> basis = (angleFirstThird < 90.0)
                        ? new Tuple<CFKernel1DLine, double>(first, angleFirstThird)
                        : new Tuple<CFKernel1DLine, double>(second, angleSecondThird);
                    // Length of third's projection onto the basis direction. Example: third of
                    // length 4 at 60 degrees to a basis of length 10 gives 4 * 0.5 = 2.
                    double projection = third.length * Math.Cos(basis.Item2 * Math.PI / 180.0);
                    // A match needs a non-zero projection shorter than the basis line. In the
                    // example, 2 < 10 matches; a third at 90 degrees projects to about 0 and does
                    // not.
                    if (!NumUtils.IsZero(projection) && projection < basis.Item1.length)
                    {
                        return new Tuple<Tuple<int, int, int>, bool>(combo, true);
                    }
                }
                // Without a match the current combo is returned with false, so after a fold with
                // no match Item1 holds the last combo tried.
                return result;
            }
        }
        [Serializable]
        internal sealed class NonZeroLineFilter : OptimizedClosures.FSharpFunc<bool, CFKernel1DLine, bool>
        {
            /// <summary>
            /// Captures nothing, so one shared instance serves every call.
            /// </summary>
            internal static readonly NonZeroLineFilter Instance = new LayoutHelpers.NonZeroLineFilter();

            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal NonZeroLineFilter()
            {
            }
            /// <summary>
            /// Fold step that turns false for good once any line has a length NumUtils counts as
            /// zero; a fold that starts from true gives true only when every line has a non-zero
            /// length.
            /// </summary>
            public override bool Invoke(bool allNonZero, CFKernel1DLine line)
            {
                if (NumUtils.IsZero(line.length))
                {
                    return false;
                }
                return allNonZero;
            }
        }
        [Serializable]
        internal sealed class EndpointSelector : FSharpFunc<CFKernel1DLine, Tuple<double, double>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public CFLayoutImprover Improver;
            public Tuple<double, double> point_b;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal EndpointSelector(CFLayoutImprover improver, Tuple<double, double> point_b)
            {
                this.Improver = improver;
                this.point_b = point_b;
            }
            /// <summary>
            /// Returns the end of the line away from point_b. If the start position lies within
            /// EPSILON_DIST of point_b, endd is returned; otherwise position is returned, even when
            /// neither end is near point_b.
            /// </summary>
            public override Tuple<double, double> Invoke(CFKernel1DLine line)
            {
                double distanceBetweenPoints = GEOMCALC.GetDistanceBetweenPoints(line.position, this.point_b);
                if (distanceBetweenPoints < this.Improver.EPSILON_DIST)
                {
                    return line.endd;
                }
                return line.position;
            }
        }
        [Serializable]
        internal sealed class TargetPointSelector : FSharpFunc<CFKernel1DLine, Tuple<double, double>>
        {
            public Tuple<double, double> TargetPoint;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TargetPointSelector(Tuple<double, double> targetPoint)
            {
                this.TargetPoint = targetPoint;
            }
            /// <summary>
            /// Like EndpointSelector but needs an exact coordinate match: endd is returned only
            /// when the start equals TargetPoint in both X and Y, and any difference at all gives
            /// position.
            /// </summary>
            public override Tuple<double, double> Invoke(CFKernel1DLine line)
            {
                Tuple<double, double> position = line.position;
                Tuple<double, double> target = this.TargetPoint;
                if (position.Item1 == target.Item1 && position.Item2 == target.Item2)
                {
                    return line.endd;
                }
                return line.position;
            }
        }
        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class TraceSequence : Microsoft.FSharp.Core.CompilerServices.GeneratedSequenceBase<CFEngineTrace>
        {
            /// <summary>
            /// The lines whose engine objects are produced as CFEngineTrace values, one per line
            /// and in list order.
            /// </summary>
            public FSharpList<CFKernel1DLine> lines;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public IEnumerator<CFKernel1DLine> @enum;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public int Position;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public CFEngineTrace current;
            public TraceSequence(FSharpList<CFKernel1DLine> lines, IEnumerator<CFKernel1DLine> @enum, int position, CFEngineTrace current)
            {
                this.lines = lines;
                this.@enum = @enum;
                this.Position = position;
                this.current = current;
            }
            /// <summary>
            /// Walks the line list lazily and casts each line's engine object to CFEngineTrace; the
            /// cast fails for a line whose engine object is another type.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<CFEngineTrace> next)
            {
                if (this.Position == 3)
                {
                    this.current = null;
                    return 0;
                }
                if (this.Position != 1)
                {
                    if (this.Position != 2)
                    {
                        this.@enum = ((IEnumerable<CFKernel1DLine>)this.lines).GetEnumerator();
                        this.Position = 1;
                    }
                    if (this.@enum.MoveNext())
                    {
                        CFKernel1DLine line = this.@enum.Current;
                        this.Position = 2;
                        this.current = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<CFEngineTrace>(line.GetEngineObject());
                        return 1;
                    }
                }
                this.Position = 3;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFKernel1DLine>>(this.@enum);
                this.@enum = null;
                this.current = null;
                return 0;
            }
            /// <summary>
            /// Same early-stop cleanup as the other sequences: dispose the open enumerator, force
            /// state 3, then rethrow any exception from Dispose.
            /// </summary>
            public override void Close()
            {
                Exception ex = null;
                while (this.Position != 3)
                {
                    try
                    {
                        if (this.Position != 0)
                        {
                            this.Position = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFKernel1DLine>>(this.@enum);
                        }
                        this.Position = 3;
                        this.current = null;
                    }
                    catch (Exception caught)
                    {
                        object thrown = (caught is System.Runtime.CompilerServices.RuntimeWrappedException) ? ((System.Runtime.CompilerServices.RuntimeWrappedException)caught).WrappedException : caught;
                        ex = (Exception)thrown;
                    }
                }
                if (ex != null)
                {
                    throw ex;
                }
            }
            public override bool CheckClose
            {
                get
                {
                    int state = this.Position;
                    if (state == 0 || state == 3)
                    {
                        return false;
                    }
                    return true;
                }
            }
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override CFEngineTrace LastGenerated
            {
                get
                {
                    return this.current;
                }
            }
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override IEnumerator<CFEngineTrace> GetFreshEnumerator()
            {
                // A fresh enumeration rereads the same list from the start.
                return new LayoutHelpers.TraceSequence(this.lines, null, 0, null);
            }
        }
        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class IntersectionGroupSequence : Microsoft.FSharp.Core.CompilerServices.GeneratedSequenceBase<IntPtr>
        {
            /// <summary>
            /// The traces whose intersection group pointers are produced, in list order.
            /// </summary>
            public FSharpList<CFEngineTrace> traces;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public IEnumerator<CFEngineTrace> @enum;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public int Position;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public IntPtr current;
            public IntersectionGroupSequence(FSharpList<CFEngineTrace> traces, IEnumerator<CFEngineTrace> @enum, int position, IntPtr current)
            {
                this.traces = traces;
                this.@enum = @enum;
                this.Position = position;
                this.current = current;
            }
            /// <summary>
            /// Yields GetIntersectionGroupPtr for each trace; current is reset to default(IntPtr)
            /// rather than null because IntPtr is a value type.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<IntPtr> next)
            {
                if (this.Position == 3)
                {
                    this.current = default(IntPtr);
                    return 0;
                }
                if (this.Position != 1)
                {
                    if (this.Position != 2)
                    {
                        this.@enum = ((IEnumerable<CFEngineTrace>)this.traces).GetEnumerator();
                        this.Position = 1;
                    }
                    if (this.@enum.MoveNext())
                    {
                        CFEngineTrace trace = this.@enum.Current;
                        this.Position = 2;
                        this.current = trace.GetIntersectionGroupPtr();
                        return 1;
                    }
                }
                this.Position = 3;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineTrace>>(this.@enum);
                this.@enum = null;
                this.current = default(IntPtr);
                return 0;
            }
            public override void Close()
            {
                Exception ex = null;
                while (this.Position != 3)
                {
                    try
                    {
                        if (this.Position != 0)
                        {
                            this.Position = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineTrace>>(this.@enum);
                        }
                        this.Position = 3;
                        // The cleared value here is also default(IntPtr), matching the reset in
                        // GenerateNext.
                        this.current = default(IntPtr);
                    }
                    catch (Exception caught)
                    {
                        object thrown = (caught is System.Runtime.CompilerServices.RuntimeWrappedException) ? ((System.Runtime.CompilerServices.RuntimeWrappedException)caught).WrappedException : caught;
                        ex = (Exception)thrown;
                    }
                }
                if (ex != null)
                {
                    throw ex;
                }
            }
            public override bool CheckClose
            {
                get
                {
                    int state = this.Position;
                    if (state == 0 || state == 3)
                    {
                        return false;
                    }
                    return true;
                }
            }
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override IntPtr LastGenerated
            {
                get
                {
                    return this.current;
                }
            }
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override IEnumerator<IntPtr> GetFreshEnumerator()
            {
                return new LayoutHelpers.IntersectionGroupSequence(this.traces, null, 0, default(IntPtr));
            }
        }
        [Serializable]
        internal sealed class NonNullPicker : OptimizedClosures.FSharpFunc<IntPtr, IntPtr, IntPtr>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public CFLayoutImprover Improver;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal NonNullPicker(CFLayoutImprover improver)
            {
                this.Improver = improver;
            }
            /// <summary>
            /// Fold step that keeps the latest pointer that differs from the improver's nullptr.
            /// Example: folding [p1, nullptr, p2, nullptr] gives p2; if every pointer equals
            /// nullptr, the initial accumulator comes back.
            /// </summary>
            public override IntPtr Invoke(IntPtr result, IntPtr curr)
            {
                if (curr != this.Improver.nullptr)
                {
                    return curr;
                }
                return result;
            }
        }
        [Serializable]
        internal sealed class ConnectorTraceUpdater : FSharpFunc<int, Unit>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public CFLayoutImprover Improver;
            /// <summary>
            /// conn_point, lines and traces are shared by every call, and NewPosition is the same
            /// target for each index updated.
            /// </summary>
            public CFConnectPoint conn_point;
            public FSharpList<CFKernel1DLine> lines;
            public FSharpList<CFEngineTrace> traces;
            public Tuple<double, double> NewPosition;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ConnectorTraceUpdater(CFLayoutImprover improver, CFConnectPoint conn_point, FSharpList<CFKernel1DLine> lines, FSharpList<CFEngineTrace> traces, Tuple<double, double> NewPosition)
            {
                this.Improver = improver;
                this.conn_point = conn_point;
                this.lines = lines;
                this.traces = traces;
                this.NewPosition = NewPosition;
            }
            /// <summary>
            /// index selects from lines and traces together, so both lists must line up. When the line's
            /// connected point is conn_point, the A end moves to NewPosition. Otherwise the B end
            /// moves. The other end gets NullPoint, and the flags mark which end is connected and
            /// that the trace is virtual.
            /// </summary>
            public override Unit Invoke(int index)
            {
                // The connected point of the line is compared with conn_point using F# generic
                // equality; this decides which end of the trace is moved.
                if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<CFConnectPoint>(this.lines[index].GetConnectedPoint(), this.conn_point))
                {
                    this.traces[index].SetParam(this.NewPosition, this.Improver.NullPoint, FSharpList<SetParamFlagEnumB>.Cons(SetParamFlagEnumB.conn_A_1d, FSharpList<SetParamFlagEnumB>.Cons(SetParamFlagEnumB.state_virtual, FSharpList<SetParamFlagEnumB>.Empty)));
                    return null;
                }
                this.traces[index].SetParam(this.Improver.NullPoint, this.NewPosition, FSharpList<SetParamFlagEnumB>.Cons(SetParamFlagEnumB.conn_B_1d, FSharpList<SetParamFlagEnumB>.Cons(SetParamFlagEnumB.state_virtual, FSharpList<SetParamFlagEnumB>.Empty)));
                return null;
            }
        }
    }
}
