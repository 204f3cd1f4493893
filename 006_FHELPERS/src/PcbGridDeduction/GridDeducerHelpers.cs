/*
 * Gathers board coordinates and searches them for a common grid spacing on behalf of GridDeducer.
 * CoordinateSequence lazily yields pad positions, then hole positions, then footprint reference
 * points, and MaxValueSequence yields fifty copies of max_val. The min-diff folder walks
 * coordinate pairs from a starting pair and feeds each pair's absolute x and y differences through
 * InsertMinDiff, which keeps an ascending list of the smallest distinct differences.
 * MinDiffCountSequence turns candidates into (difference, 0) tallies, and the count folder walks
 * the same pairs through UpdateDivisibleCounts to credit every candidate that a difference is a
 * near-whole multiple of. MaxCountSelector and its factory form a fold step that picks the
 * candidate with the highest tally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using FENGINE;
using FKERNEL;
using FHELPERS;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;

namespace PcbGridDeduction
{
    internal static partial class GridDeducerHelpers
    {
        /// <summary>
        /// Captures the deducer and the coordinate array now, so the candidate differences can be
        /// supplied later; the returned function passes coordinates and candidates to
        /// CountDivisibleCoorDifferences.
        /// </summary>
        internal static FSharpFunc<IEnumerable<double>, FSharpList<Tuple<double, int>>> PartialCountDivisibleDifferences(GridDeducer @this, Tuple<double, double>[] coors)
        {
            return new CountDivisibleClosure(@this, coors);
        }

        /// <summary>
        /// Places value into an ascending list and keeps it sorted. Recursion passes over smaller
        /// entries; at the first larger entry the value goes in front and DropLast is applied to
        /// the rest. Example: [5;7;9] with 6 keeps 5, then 6 &lt; 7 gives 6 :: DropLast [7;9], so
        /// the result is [5;6;7] if DropLast removes the 9. The recursion is not a tail call, so
        /// stack depth grows with list length.
        /// </summary>
        internal static FSharpList<double> InsertMinDiff(GridDeducer @this, double value, FSharpList<double> mins)
        {
            // The empty list ends the recursion. A difference at or below min_nonzero is never
            // inserted, e.g. the dx of 0 between two points on one vertical line when min_nonzero
            // is not negative. The bound here is inclusive; in UpdateDivisibleCounts it is
            // exclusive.
            if (mins.Equals(FSharpList<double>.Empty, LanguagePrimitives.GenericEqualityComparer) ||
                value <= @this.min_nonzero)
            {
                return mins;
            }

            double head = mins[0];
            // Exact floating-point equality drops the value, so repeats do not take up slots;
            // near-equal values such as 1.27 and 1.2700001 both stay.
            if (value == head)
            {
                return mins;
            }
            if (value < head)
            {
                return FSharpList<double>.Cons(value, @this.DropLast<double>(mins));
            }
            // A larger value keeps the head and retries on the tail; a value above every entry
            // reaches the empty tail and is discarded.
            return FSharpList<double>.Cons(head, InsertMinDiff(@this, value, mins.Tail));
        }

        /// <summary>
        /// Returns a function from a starting min list to the final one. The pair walk starts at
        /// coordinate indices i and j and stays within the first len coordinates; no work happens
        /// until the function is invoked.
        /// </summary>
        internal static FSharpFunc<FSharpList<double>, FSharpList<double>> BuildMinDiffFolder(GridDeducer @this, Tuple<double, double>[] coors, int len, int i, int j)
        {
            return new MinDiffFolderClosure(@this, coors, len, i, j, @this);
        }

        /// <summary>
        /// For one difference, rebuilds the (candidate, count) list and bumps the count of each
        /// candidate p that the value divides into a near-whole number of times. Example:
        /// [(0.5,0);(1.27,0)] with value 2.54 gives 2.54/0.5 = 5.08, which is 0.08 from 5 and is
        /// not credited, and 2.54/1.27 = 2, which is, so the result is [(0.5,0);(1.27,1)]. Order
        /// and length are kept; the recursion is not a tail call.
        /// </summary>
        internal static FSharpList<Tuple<double, int>> UpdateDivisibleCounts(GridDeducer @this, double value, FSharpList<Tuple<double, int>> cnts)
        {
            // A difference strictly below min_nonzero credits nothing; one equal to min_nonzero is
            // still tested.
            if (cnts.Equals(FSharpList<Tuple<double, int>>.Empty, LanguagePrimitives.GenericEqualityComparer) ||
                value < @this.min_nonzero)
            {
                return cnts;
            }
            else
            {
                Tuple<double, int> head = cnts[0];
                double p = head.Item1;
                int c = head.Item2;
                // The tolerance applies to the quotient, so it scales with the candidate: for p =
                // 0.5, a difference may sit up to about 0.0005 from an exact multiple.
                double div = value / p;
                Tuple<double, int> v;
                // A candidate at or above max_val is never credited. The div >= 1 test rejects
                // differences smaller than the candidate: 0.0002/0.5 = 0.0004 lies within
                // tolerance of 0 but is refused.
                if (
                    p < @this.max_val &&
                    Math.Abs(Math.Round(div) - div) < 0.001 &&
                        div >= 1.0)
                {
                    v = new Tuple<double, int>(p, c + 1);
                }
                else
                {
                    v = cnts[0];
                }

                return FSharpList<Tuple<double, int>>.Cons(v,
                    UpdateDivisibleCounts(@this, value, cnts.Tail));
            }
        }

        /// <summary>
        /// Uses the same pair walk as BuildMinDiffFolder, but each pair's dx and dy update a
        /// candidate count list through UpdateDivisibleCounts.
        /// </summary>
        internal static FSharpFunc<FSharpList<Tuple<double, int>>, FSharpList<Tuple<double, int>>>
            BuildCountFolder(GridDeducer @this, Tuple<double, double>[] coors, int len, int i,
            int j)
        {
            return new CountFolderClosure(@this, coors, len, i, j, @this);
        }

        /// <summary>
        /// Lazy sequence of (x, y) positions, driven by State: each pad's kernel-object position,
        /// then each hole's, then each footprint's reference point. Every Pads element must be a
        /// CFEnginePad, every Holes element a CFEngineHole and every Footprints element a
        /// CFEngineFootprintPCB, or the casts throw InvalidCastException.
        /// </summary>
        [Serializable]
        internal sealed class CoordinateSequence : GeneratedSequenceBase<Tuple<double, double>>
        {
            /// <summary>
            /// The source arrays are handed unchanged to every fresh enumerator.
            /// </summary>
            public CFEngineObject[] Footprints;
            public CFEngineObject[] Holes;
            public CFEngineObject[] Pads;
            /// <summary>
            /// References to the current item; GenerateNext clears them when it resumes past that
            /// item.
            /// </summary>
            public CFEngineObject CurrentPadObject;
            public CFEnginePad CurrentPad;
            public CFKernelObject PadKernelObj;
            public CFEngineObject CurrentHoleObject;
            public CFEngineHole hole;
            public CFKernelObject HoleKernelObj;
            public CFEngineObject CurrentFootprintObject;
            public CFEngineFootprintPCB footpr;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<CFEngineObject> padEnum;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<CFEngineObject> holeEnum;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<CFEngineObject> footprintEnum;
            /// <summary>
            /// 0 not started, 1 pad enumerator open, 2 pad yielded, 3 hole enumerator open, 4 hole
            /// yielded, 5 footprint enumerator open, 6 footprint yielded, 7 finished.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int State;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Tuple<double, double> current;

            public CoordinateSequence(CFEngineObject[] Footprints, CFEngineObject[] Holes, CFEngineObject[] Pads,
                CFEngineObject currentPadObject, CFEnginePad currentPad, CFKernelObject padKernelObj,
                CFEngineObject currentHoleObject, CFEngineHole hole, CFKernelObject holeKernelObj,
                CFEngineObject currentFootprintObject, CFEngineFootprintPCB footpr,
                IEnumerator<CFEngineObject> padEnum, IEnumerator<CFEngineObject> holeEnum, IEnumerator<CFEngineObject> footprintEnum,
                int state, Tuple<double, double> current)
            {
                this.Footprints = Footprints;
                this.Holes = Holes;
                this.Pads = Pads;
                this.CurrentPadObject = currentPadObject;
                this.CurrentPad = currentPad;
                this.PadKernelObj = padKernelObj;
                this.CurrentHoleObject = currentHoleObject;
                this.hole = hole;
                this.HoleKernelObj = holeKernelObj;
                this.CurrentFootprintObject = currentFootprintObject;
                this.footpr = footpr;
                this.padEnum = padEnum;
                this.holeEnum = holeEnum;
                this.footprintEnum = footprintEnum;
                this.State = state;
                this.current = current;
            }

            /// <summary>
            /// Returns 1 with current set, or 0 once all three arrays are exhausted. The switch
            /// turns the saved State into a step marking where to resume, and each later block runs
            /// only when step is at or below its threshold, so the stages run pad, hole, footprint
            /// in that order.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<Tuple<double, double>> next)
            {
                int step;
                switch (State)
                {
                    case 1:
                        step = 1;
                        break;
                    // Resuming after a pad: drop its references and try the next pad.
                    case 2:
                        PadKernelObj = null;
                        CurrentPad = null;
                        CurrentPadObject = null;
                        step = 0;
                        break;
                    case 3:
                        step = 3;
                        break;
                    // Resuming after a hole: clear it and resume at the hole MoveNext (step 2).
                    case 4:
                        HoleKernelObj = null;
                        hole = null;
                        CurrentHoleObject = null;
                        step = 2;
                        break;
                    case 5:
                        step = 5;
                        break;
                    // Resuming after a footprint: clear it and resume at the footprint MoveNext
                    // (step 4).
                    case 6:
                        footpr = null;
                        CurrentFootprintObject = null;
                        step = 4;
                        break;
                    case 7:
                        step = 6;
                        break;
                    // First call: open the pad enumerator and start at step 0.
                    default:
                        padEnum = ((IEnumerable<CFEngineObject>)Pads).GetEnumerator();
                        State = 1;
                        step = 0;
                        break;
                }

                if (step <= 0 && padEnum.MoveNext())
                {
                    CurrentPadObject = padEnum.Current;
                    CurrentPad = (CFEnginePad)CurrentPadObject;
                    PadKernelObj = CurrentPad.GetKernelObject;
                    State = 2;
                    current = PadKernelObj.position;
                    return 1;
                }

                // Pads are exhausted. State is set to 7 before Dispose, so if Dispose throws,
                // Close finds nothing left to release; the hole enumerator then opens.
                if (step <= 1)
                {
                    State = 7;
                    if (padEnum != null)
                    {
                        padEnum.Dispose();
                    }
                    padEnum = null;
                    holeEnum = ((IEnumerable<CFEngineObject>)Holes).GetEnumerator();
                    State = 3;
                }

                if (step <= 2 && holeEnum.MoveNext())
                {
                    CurrentHoleObject = holeEnum.Current;
                    hole = (CFEngineHole)CurrentHoleObject;
                    HoleKernelObj = hole.GetKernelObject;
                    State = 4;
                    current = HoleKernelObj.position;
                    return 1;
                }

                // Holes are exhausted: dispose that enumerator and open the footprint one, using
                // the same State-7-first order.
                if (step <= 3)
                {
                    State = 7;
                    if (holeEnum != null)
                    {
                        holeEnum.Dispose();
                    }
                    holeEnum = null;
                    footprintEnum = ((IEnumerable<CFEngineObject>)Footprints).GetEnumerator();
                    State = 5;
                }

                if (step <= 4 && footprintEnum.MoveNext())
                {
                    CurrentFootprintObject = footprintEnum.Current;
                    footpr = (CFEngineFootprintPCB)CurrentFootprintObject;
                    State = 6;
                    current = footpr.GetRefPoint;
                    return 1;
                }

                // Footprints are exhausted: dispose and finish in state 7.
                if (step <= 5)
                {
                    State = 7;
                    if (footprintEnum != null)
                    {
                        footprintEnum.Dispose();
                    }
                    footprintEnum = null;
                    State = 7;
                }

                // State 7 maps to step 6, which skips every block, so further calls keep returning
                // 0 with current null.
                current = null;
                return 0;
            }

            /// <summary>
            /// Releases whichever enumerator State says is open. Each branch sets State to 7 before
            /// Dispose, so a throwing Dispose still ends the loop; the exception is kept and
            /// rethrown once cleanup is done.
            /// </summary>
            public override void Close()
            {
                Exception error = null;
                while (State != 7)
                {
                    try
                    {
                        switch (State)
                        {
                            // Not started: nothing to release.
                            case 0:
                                break;
                            case 1:
                            case 2:
                                State = 7;
                                if (padEnum != null)
                                {
                                    padEnum.Dispose();
                                }
                                break;
                            case 3:
                            case 4:
                                State = 7;
                                if (holeEnum != null)
                                {
                                    holeEnum.Dispose();
                                }
                                break;
                            default:
                                State = 7;
                                if (footprintEnum != null)
                                {
                                    footprintEnum.Dispose();
                                }
                                break;
                        }
                        State = 7;
                        current = null;
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                if (error != null)
                {
                    throw error;
                }
            }

            /// <summary>
            /// True only while an enumerator may be open, that is after the first GenerateNext and
            /// before the end.
            /// </summary>
            public override bool CheckClose
            {
                get { return State != 0 && State != 7; }
            }

            [DebuggerNonUserCode]
            public override Tuple<double, double> LastGenerated
            {
                get { return current; }
            }

            /// <summary>
            /// Each new enumeration starts at state 0 with the same three arrays, so repeated
            /// enumeration re-reads them from the first pad.
            /// </summary>
            [DebuggerNonUserCode]
            public override IEnumerator<Tuple<double, double>> GetFreshEnumerator()
            {
                return new CoordinateSequence(Footprints, Holes, Pads, null, null, null, null, null, null, null, null, null, null, null, 0, null);
            }
        }

        [Serializable]
        internal partial class CountDivisibleClosure : FSharpFunc<IEnumerable<double>, FSharpList<Tuple<double, int>>>
        {
            /// <summary>
            /// Function object made by PartialCountDivisibleDifferences; it holds the deducer and
            /// coordinates until the candidates arrive.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public GridDeducer @this;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Tuple<double, double>[] coors;

            public override FSharpList<Tuple<double, int>> Invoke(IEnumerable<double> mindiffs)
            {
                return this.@this.CountDivisibleCoorDifferences(coors, mindiffs);
            }
        }

        [Serializable]
        internal partial class InsertMinDiffClosure : OptimizedClosures.FSharpFunc<double, FSharpList<double>, FSharpList<double>>
        {
            /// <summary>
            /// Two-argument wrapper over InsertMinDiff, so MinDiffFolderClosure can apply it one
            /// argument at a time.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public GridDeducer @this;

            public override FSharpList<double> Invoke(double value, FSharpList<double> mins)
            {
                return InsertMinDiff(this.@this, value, mins);
            }
        }

        [Serializable]
        internal partial class MinDiffFolderClosure : FSharpFunc<FSharpList<double>, FSharpList<double>>
        {
            /// <summary>
            /// State of the pair walk built by BuildMinDiffFolder: the coordinates, the bound len
            /// and the starting pair.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public GridDeducer @this;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Tuple<double, double>[] coors;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int len;
            public int FirstIndex;
            public int SecondIndex;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public GridDeducer deducer;

            public override FSharpList<double> Invoke(FSharpList<double> mins)
            {
                InsertMinDiffClosure insert = new InsertMinDiffClosure(null);
                insert.@this = deducer;
                // Copying into locals means each invocation starts from the stored pair, not where
                // an earlier call stopped.
                int FirstIndex = this.FirstIndex, SecondIndex = this.SecondIndex;
                while (true)
                {
                    // The walk ends once the first index reaches the last coordinate; with len 0
                    // or 1 the input list comes back untouched.
                    if (FirstIndex >= len - 1)
                    {
                        return mins;
                    }

                    Tuple<double, double> first = coors[FirstIndex];
                    Tuple<double, double> second = coors[SecondIndex];
                    double dx = Math.Abs(first.Item1 - second.Item1);
                    double dy = Math.Abs(first.Item2 - second.Item2);
                    Tuple<int, int> nextPair;
                    // Within a row, j advances until it reaches len-1, then the walk jumps to
                    // (i+1, i+2). Example with len 3 from (0,1): (0,1), (0,2), (1,2), then (2,3)
                    // ends the loop.
                    if (SecondIndex >= len - 1)
                    {
                        nextPair = new Tuple<int, int>(FirstIndex + 1, FirstIndex + 2);
                    }
                    else
                    {
                        nextPair = new Tuple<int, int>(FirstIndex, SecondIndex + 1);
                    }
                    // x and y differences are separate candidate spacings; dy is inserted into the
                    // list already updated by dx.
                    FSharpList<double> withDx = insert.Invoke(dx).Invoke(mins);
                    FSharpList<double> withDy = insert.Invoke(dy).Invoke(withDx);
                    // One pass of the loop per pair, so the stack does not grow with the number of
                    // coordinates.
                    mins = withDy;
                    FirstIndex = nextPair.Item1;
                    SecondIndex = nextPair.Item2;
                }
            }
        }

        [Serializable]
        internal sealed partial class MaxValueSequence : GeneratedSequenceBase<double>
        {
            /// <summary>
            /// Lazy sequence yielding max_val fifty times (range 1 to 50). max_val is read at each
            /// step, so a change between steps shows up in later items.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public GridDeducer @this;
            public int Index;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<int> @enum;
            /// <summary>
            /// 0 not started, 1 range enumerator open, 2 item yielded, 3 finished.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int State;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public double current;

            /// <summary>
            /// Uses the same resume-by-step scheme as CoordinateSequence with one stage. State 3
            /// maps to step 2, past both blocks, so a finished sequence keeps returning 0.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<double> next)
            {
                int step;
                switch (State)
                {
                    case 1:
                        step = 1;
                        break;
                    case 2:
                        Index = 0;
                        step = 0;
                        break;
                    case 3:
                        step = 2;
                        break;
                    default:
                        @enum = Operators.OperatorIntrinsics.RangeInt32(1, 1, 50).GetEnumerator();
                        State = 1;
                        step = 0;
                        break;
                }

                if (step <= 0 && @enum.MoveNext())
                {
                    Index = @enum.Current;
                    State = 2;
                    current = this.@this.max_val;
                    return 1;
                }

                if (step <= 1)
                {
                    State = 3;
                    if (@enum != null)
                    {
                        @enum.Dispose();
                    }
                    @enum = null;
                    State = 3;
                }

                current = 0.0;
                return 0;
            }

            /// <summary>
            /// Disposes the range enumerator if it was started. State is set to 3 before Dispose,
            /// so a throw still ends the loop; the exception is rethrown afterwards.
            /// </summary>
            public override void Close()
            {
                Exception error = null;
                while (State != 3)
                {
                    try
                    {
                        if (State != 0)
                        {
                            State = 3;
                            if (@enum != null)
                            {
                                @enum.Dispose();
                            }
                        }
                        State = 3;
                        current = 0.0;
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                if (error != null)
                {
                    throw error;
                }
            }

            public override bool CheckClose
            {
                get { return State != 0 && State != 3; }
            }

            [DebuggerNonUserCode]
            public override double LastGenerated
            {
                get { return current; }
            }

            /// <summary>
            /// A fresh enumerator starts at state 0 against the same deducer.
            /// </summary>
            [DebuggerNonUserCode]
            public override IEnumerator<double> GetFreshEnumerator()
            {
                return new MaxValueSequence(this.@this, 0, null, 0, 0.0);
            }
        }

        [Serializable]
        internal partial class UpdateCountsClosure : OptimizedClosures.FSharpFunc<double, FSharpList<Tuple<double, int>>, FSharpList<Tuple<double, int>>>
        {
            /// <summary>
            /// Two-argument wrapper over UpdateDivisibleCounts, so CountFolderClosure can apply it
            /// partially.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public GridDeducer @this;

            public override FSharpList<Tuple<double, int>> Invoke(double value, FSharpList<Tuple<double, int>> cnts)
            {
                return UpdateDivisibleCounts(this.@this, value, cnts);
            }
        }

        [Serializable]
        internal partial class CountFolderClosure : FSharpFunc<FSharpList<Tuple<double, int>>, FSharpList<Tuple<double, int>>>
        {
            /// <summary>
            /// Same pair walk as MinDiffFolderClosure, but it threads a (candidate, count) list
            /// through UpdateDivisibleCounts.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public GridDeducer @this;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Tuple<double, double>[] coors;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int len;
            public int FirstIndex;
            public int SecondIndex;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public GridDeducer deducer;

            public override FSharpList<Tuple<double, int>> Invoke(FSharpList<Tuple<double, int>> counts)
            {
                UpdateCountsClosure update = new UpdateCountsClosure(null);
                update.@this = deducer;
                // The locals leave the stored starting pair unchanged between invocations.
                int FirstIndex = this.FirstIndex, SecondIndex = this.SecondIndex;
                while (true)
                {
                    if (FirstIndex >= len - 1)
                    {
                        return counts;
                    }

                    Tuple<double, double> first = coors[FirstIndex];
                    Tuple<double, double> second = coors[SecondIndex];
                    double dx = Math.Abs(first.Item1 - second.Item1);
                    double dy = Math.Abs(first.Item2 - second.Item2);
                    Tuple<int, int> nextPair;
                    if (SecondIndex >= len - 1)
                    {
                        nextPair = new Tuple<int, int>(FirstIndex + 1, FirstIndex + 2);
                    }
                    else
                    {
                        nextPair = new Tuple<int, int>(FirstIndex, SecondIndex + 1);
                    }
                    // dx and dy each count as one difference, so one pair can credit a candidate
                    // twice: dx 2.54 and dy 1.27 both credit 1.27.
                    FSharpList<Tuple<double, int>> withDx = update.Invoke(dx).Invoke(counts);
                    FSharpList<Tuple<double, int>> withDy = update.Invoke(dy).Invoke(withDx);
                    counts = withDy;
                    FirstIndex = nextPair.Item1;
                    SecondIndex = nextPair.Item2;
                }
            }
        }

        /// <summary>
        /// Lazy sequence that turns each candidate difference into (difference, 0), the starting
        /// tallies for counting. States: 0 not started, 1 enumerator open, 2 item yielded, 3
        /// finished. Each fresh enumerator enumerates mindiffs again.
        /// </summary>
        [Serializable]
        internal sealed class MinDiffCountSequence : GeneratedSequenceBase<Tuple<double, int>>
        {
            public IEnumerable<double> mindiffs;
            public double value;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<double> @enum;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int State;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Tuple<double, int> current;

            public MinDiffCountSequence(IEnumerable<double> mindiffs, double value, IEnumerator<double> @enum, int state, Tuple<double, int> current)
            {
                this.mindiffs = mindiffs;
                this.value = value;
                this.@enum = @enum;
                this.State = state;
                this.current = current;
            }

            /// <summary>
            /// Resuming after a yield (state 2) resets value and pulls the next difference; state 3
            /// maps to step 2 and returns 0.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<Tuple<double, int>> next)
            {
                int step;
                switch (State)
                {
                    case 1:
                        step = 1;
                        break;
                    case 2:
                        value = 0.0;
                        step = 0;
                        break;
                    case 3:
                        step = 2;
                        break;
                    default:
                        @enum = mindiffs.GetEnumerator();
                        State = 1;
                        step = 0;
                        break;
                }

                if (step <= 0 && @enum.MoveNext())
                {
                    value = @enum.Current;
                    State = 2;
                    current = new Tuple<double, int>(value, 0);
                    return 1;
                }

                if (step <= 1)
                {
                    State = 3;
                    if (@enum != null)
                    {
                        @enum.Dispose();
                    }
                    @enum = null;
                    State = 3;
                }

                current = null;
                return 0;
            }

            /// <summary>
            /// Same cleanup order as the other sequences: State goes to 3 before Dispose, and any
            /// exception is rethrown after the loop.
            /// </summary>
            public override void Close()
            {
                Exception error = null;
                while (State != 3)
                {
                    try
                    {
                        if (State != 0)
                        {
                            State = 3;
                            if (@enum != null)
                            {
                                @enum.Dispose();
                            }
                        }
                        State = 3;
                        current = null;
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                if (error != null)
                {
                    throw error;
                }
            }

            public override bool CheckClose
            {
                get { return State != 0 && State != 3; }
            }

            [DebuggerNonUserCode]
            public override Tuple<double, int> LastGenerated
            {
                get { return current; }
            }

            [DebuggerNonUserCode]
            public override IEnumerator<Tuple<double, int>> GetFreshEnumerator()
            {
                return new MinDiffCountSequence(mindiffs, 0.0, null, 0, null);
            }
        }

        /// <summary>
        /// Fold step that keeps the (count, difference) with the largest count. Only a strictly
        /// larger count wins, so on a tie the earlier candidate stays. Example: best (3, 1.27) with
        /// entry (0.635, 3) stays (3, 1.27), while entry (0.635, 4) gives (4, 0.635). The entry is
        /// (difference, count), but the result is (count, difference).
        /// </summary>
        [Serializable]
        internal class MaxCountSelector : FSharpFunc<Tuple<double, int>, Tuple<int, double>>
        {
            public int maxcount;
            public double curdiff;

            internal MaxCountSelector(int maxcount, double curdiff)
            {
                this.maxcount = maxcount;
                this.curdiff = curdiff;
            }

            public override Tuple<int, double> Invoke(Tuple<double, int> entry)
            {
                double diff = entry.Item1;
                int count = entry.Item2;
                if (count > maxcount)
                {
                    return new Tuple<int, double>(count, diff);
                }
                return new Tuple<int, double>(maxcount, curdiff);
            }
        }

        /// <summary>
        /// Curried form of the fold step: given the best-so-far (count, difference), it returns a
        /// MaxCountSelector that compares one entry against it.
        /// </summary>
        [Serializable]
        internal class MaxCountSelectorFactory : FSharpFunc<Tuple<int, double>, FSharpFunc<Tuple<double, int>, Tuple<int, double>>>
        {
            internal MaxCountSelectorFactory()
            {
            }

            public override FSharpFunc<Tuple<double, int>, Tuple<int, double>> Invoke(Tuple<int, double> best)
            {
                int maxcount = best.Item1;
                double curdiff = best.Item2;
                return new MaxCountSelector(maxcount, curdiff);
            }
        }
    }
}
