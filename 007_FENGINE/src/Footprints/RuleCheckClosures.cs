/*
 * Supplies the F# function objects and lazy sequences that CFDesignRuleCheck hands to ListModule
 * folds, sorts and iterations. The fold steps sort board-layer objects into outline segments and
 * rate how far each lies from the rest. Others pick out objects far from the board rectangle, pair
 * footprints with equal names, single out footprints whose orientation key differs from the
 * majority of their type, split holes into size classes and count silk lines per layer kind.
 * Reporting closures turn object pairs into AddError calls, and the cell helpers map points and
 * rectangles onto a row-major grid whose contents the sequence classes read back from
 * m_CopperCells and m_PadCells. Captured values sit in public fields set once by each constructor,
 * and the FSharpTypeFunc classes are specialized one type argument at a time until the last step
 * returns the working closure.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LOGGER;
using FKERNEL;
using FGLOBAL;
using FENGINE;


using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;

using Segment = System.Tuple<FENGINE.CFEngineObject, System.Tuple<double, double>, System.Tuple<double, double>>;
using ObjectPair = System.Tuple<FENGINE.CFEngineObject, FENGINE.CFEngineObject>;
using FootprintPair = System.Tuple<FENGINE.CFEngineFootprintPCB, FENGINE.CFEngineFootprintPCB>;

namespace Footprints
{
    static partial class RuleCheckClosures
    {
        /// <summary>
        /// Fold step that grows a running rectangle by one object per call; all the geometry is in
        /// CFDesignRuleCheck.UnionRects, and this class only carries the instance to call it on.
        /// </summary>
        internal sealed class UnionRectClosure : OptimizedClosures.FSharpFunc<FRECTD, CFEngineObject, FRECTD>
        {
            public CFDesignRuleCheck RuleCheck;

            internal UnionRectClosure(CFDesignRuleCheck ruleCheck)
            {
                RuleCheck = ruleCheck;
            }

            /// <summary>
            /// The two-argument Invoke lets ListModule.Fold call the step directly with accumulator
            /// and element instead of going through a curried chain of one-argument functions.
            /// </summary>
            public override FRECTD Invoke(FRECTD rect, CFEngineObject obj)
            {
                return RuleCheck.UnionRects(rect, obj);
            }
        }

        internal sealed partial class LinesHiddenUnderClosure : FSharpFunc<CFEngineObject, FSharpList<CFEngineObject>>
        {
            public CFDesignRuleCheck x;

            internal LinesHiddenUnderClosure(CFDesignRuleCheck x)
            {
                this.x = x;
            }
        }

        /// <summary>
        /// Lazy sequence that walks lines and, for each one, yields either the line itself when it
        /// has zero length or every object GetLinesHiddenUnder returns for it. A zero-length line
        /// therefore stands for itself instead of being searched for lines beneath it. It is an
        /// explicit state machine: GenerateNext resumes from State each time a value is pulled, and
        /// Close disposes whatever enumerators are still open when iteration stops early.
        /// </summary>
        internal sealed class HiddenLinesSequence : GeneratedSequenceBase<CFEngineObject>
        {
            public CFEngineObject[] lines;
            public FSharpFunc<CFEngineObject, FSharpList<CFEngineObject>> GetLinesHiddenUnder;
            public IEnumerator<CFEngineObject> linesEnumerator;
            public IEnumerator<CFEngineObject> hiddenEnumerator;
            /// <summary>
            /// State values: 0 not started, 1 and 2 reading the next line (2 right after a
            /// zero-length line was yielded), 3 and 4 reading the hidden-line enumerator (4 right
            /// after one was yielded), 5 finished.
            /// </summary>
            public int State;
            /// <summary>
            /// Holds the value most recently yielded, read through LastGenerated; it is reset to
            /// null once the sequence ends or is closed.
            /// </summary>
            public CFEngineObject current;

            public HiddenLinesSequence(CFEngineObject[] lines, FSharpFunc<CFEngineObject, FSharpList<CFEngineObject>> GetLinesHiddenUnder, IEnumerator<CFEngineObject> linesEnumerator, IEnumerator<CFEngineObject> hiddenEnumerator, int state, CFEngineObject current)
            {
                this.lines = lines;
                this.GetLinesHiddenUnder = GetLinesHiddenUnder;
                this.linesEnumerator = linesEnumerator;
                this.hiddenEnumerator = hiddenEnumerator;
                State = state;
                this.current = current;
            }

            /// <summary>
            /// Loops until a value is ready, returning 1 with the value in current, or 0 when the
            /// sequence is exhausted; the cases that break only move State on and let the loop run
            /// the next step. For lines [L1 of length 0, L2] with L2 hiding H1 and H2, successive
            /// calls yield L1, H1, H2 and then return 0.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<CFEngineObject> next)
            {
                while (true)
                {
                    switch (State)
                    {
                        // The outer enumerator is opened only on the first pull, so building the
                        // sequence does not touch lines.
                        case 0:
                            linesEnumerator = ((IEnumerable<CFEngineObject>)lines).GetEnumerator();
                            State = 1;
                            break;
                        case 1:
                        case 2:
                            // When lines run out, the outer enumerator is disposed and cleared
                            // before State reaches 5, so a later Close has nothing left to
                            // release.
                            if (!linesEnumerator.MoveNext())
                            {
                                State = 5;
                                linesEnumerator.Dispose();
                                linesEnumerator = null;
                                current = null;
                                return 0;
                            }
                            CFEngineObject line = linesEnumerator.Current;
                            // Every element of lines must be a CFEngineTrace; any other object
                            // makes this cast throw InvalidCastException in the middle of
                            // enumeration.
                            CFEngineTrace trace = (CFEngineTrace)line;
                            // NumUtils.IsZero decides zero length within its own tolerance; such a
                            // line is yielded as is, and State 2 makes the next pull continue with
                            // the following line.
                            if (NumUtils.IsZero(trace.line.length))
                            {
                                State = 2;
                                current = line;
                                return 1;
                            }
                            // For a line with length, the list returned by GetLinesHiddenUnder is
                            // enumerated in State 3; an empty list just sends the loop back to the
                            // next line without yielding anything.
                            hiddenEnumerator = ((IEnumerable<CFEngineObject>)GetLinesHiddenUnder.Invoke(line)).GetEnumerator();
                            State = 3;
                            break;
                        case 3:
                        case 4:
                            // State 4 records that a hidden object was handed out while the inner
                            // enumerator is still open, which Close relies on.
                            if (hiddenEnumerator.MoveNext())
                            {
                                State = 4;
                                current = hiddenEnumerator.Current;
                                return 1;
                            }
                            // Inner list finished: State is set back to 1 before disposing, so the
                            // next pass of the loop reads the following line.
                            State = 1;
                            hiddenEnumerator.Dispose();
                            hiddenEnumerator = null;
                            break;
                        // State 5 or any unknown value ends the sequence; further calls after the
                        // end keep returning 0.
                        default:
                            current = null;
                            return 0;
                    }
                }
            }

            /// <summary>
            /// Releases open enumerators when a consumer stops early, the inner one first and then
            /// the outer one. State is advanced before each Dispose so that, if Dispose throws, the
            /// loop retries from the next step instead of disposing the same enumerator again; the
            /// last exception caught is rethrown once State reaches 5.
            /// </summary>
            public override void Close()
            {
                Exception error = null;
                while (State != 5)
                {
                    try
                    {
                        // In States 3 and 4 both enumerators are open, so the hidden-line
                        // enumerator is released first and State drops to 1.
                        if (State == 3 || State == 4)
                        {
                            State = 1;
                            if (hiddenEnumerator != null)
                                hiddenEnumerator.Dispose();
                        }
                        // Any State other than 0 means the lines enumerator was opened; State 0
                        // opened nothing and is simply marked finished.
                        if (State != 0)
                        {
                            State = 5;
                            if (linesEnumerator != null)
                                linesEnumerator.Dispose();
                        }
                        State = 5;
                        current = null;
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                if (error != null)
                    throw error;
            }

            /// <summary>
            /// Tells the sequence base whether Close has work to do: only between the first pull
            /// and the end, when an enumerator may be open.
            /// </summary>
            public override bool CheckClose
            {
                get { return State != 0 && State != 5; }
            }

            public override CFEngineObject LastGenerated
            {
                get { return current; }
            }

            /// <summary>
            /// Each new enumeration starts a fresh instance in State 0 that shares only lines and
            /// GetLinesHiddenUnder, so iterating twice calls GetLinesHiddenUnder again for every
            /// line with length.
            /// </summary>
            public override IEnumerator<CFEngineObject> GetFreshEnumerator()
            {
                return new HiddenLinesSequence(lines, GetLinesHiddenUnder, null, null, 0, null);
            }
        }

        /// <summary>
        /// Per-object action that deletes the object from the engine and closes the operation at
        /// once, so each deletion is a separate engine operation.
        /// </summary>
        internal sealed class DeleteObjectClosure : FSharpFunc<CFEngineObject, Unit>
        {
            public CFDesignRuleCheck x;

            internal DeleteObjectClosure(CFDesignRuleCheck x)
            {
                this.x = x;
            }

            public override Unit Invoke(CFEngineObject obj)
            {
                x.m_Engine.DeleteObject(obj.nthis);
                // EndOpGeneral follows every DeleteObject call, so deleting n objects this way
                // ends n operations rather than one.
                x.m_Engine.EndOpGeneral();
                return null;
            }
        }

        /// <summary>
        /// Fold step that splits objects by layer into (board_segments, other_objects). Objects
        /// with no layer are dropped; on a board layer, traces become one segment from start to end
        /// and circles become segments taken from their bounding square, while other board objects
        /// are dropped; objects on any other layer go to other_objects. Each new item is consed
        /// onto the front, so both lists come out in reverse input order.
        /// </summary>
        internal sealed class SmallCircleSegmentCollector : OptimizedClosures.FSharpFunc<Tuple<FSharpList<Segment>, FSharpList<CFEngineObject>>, CFEngineObject, Tuple<FSharpList<Segment>, FSharpList<CFEngineObject>>>
        {
            /// <summary>
            /// Radius above which a board circle is replaced by the four sides of its bounding
            /// square; at or below it a single diagonal of the square is used.
            /// </summary>
            public double SMALL_CIRCLE_LIMIT;

            internal SmallCircleSegmentCollector(double SMALL_CIRCLE_LIMIT)
            {
                this.SMALL_CIRCLE_LIMIT = SMALL_CIRCLE_LIMIT;
            }

            public override Tuple<FSharpList<Segment>, FSharpList<CFEngineObject>> Invoke(Tuple<FSharpList<Segment>, FSharpList<CFEngineObject>> tupledArg, CFEngineObject obj)
            {
                FSharpList<Segment> board_segments = tupledArg.Item1;
                FSharpList<CFEngineObject> other_objects = tupledArg.Item2;
                // Returned whenever the object contributes nothing, keeping both accumulated lists
                // as they were.
                Tuple<FSharpList<Segment>, FSharpList<CFEngineObject>> unchanged = new Tuple<FSharpList<Segment>, FSharpList<CFEngineObject>>(board_segments, other_objects);

                // GetLayer gives an F# option, and F# represents None as null, so a layerless
                // object is skipped before CalcBoundRect is reached.
                FSharpOption<CFEngineLayer> layer_opt = obj.GetLayer;
                if (layer_opt == null)
                    return unchanged;

                CFEngineLayer layer = layer_opt.Value;
                // The bound rectangle is recalculated for every object that has a layer, including
                // those that end up in other_objects or are dropped as non-trace, non-circle board
                // objects.
                obj.CalcBoundRect();
                if (layer.IsBoard)
                {
                    if (obj.IsTrace)
                    {
                        CFEngineTrace trace = (CFEngineTrace)obj;
                        // A Segment records the owning object with its start and end points, so
                        // later steps can both measure the segment and report the object it came
                        // from.
                        return new Tuple<FSharpList<Segment>, FSharpList<CFEngineObject>>(
                            FSharpList<Segment>.Cons(new Segment(obj, trace.line.position, trace.line.endd), board_segments),
                            other_objects);
                    }
                    if (obj.IsCircle)
                    {
                        CFEngineCircle circle = (CFEngineCircle)obj;
                        double radius = circle.circle.Radius;
                        Tuple<double, double> center = circle.circle.position;
                        double cx = center.Item1;
                        double cy = center.Item2;
                        // Corner naming treats larger y as bottom. For center (10, 20) and radius
                        // 3: left_top (7, 17), left_bottom (7, 23), right_top (13, 17),
                        // right_bottom (13, 23).
                        Tuple<double, double> left_top = new Tuple<double, double>(cx - radius, cy - radius);
                        Tuple<double, double> left_bottom = new Tuple<double, double>(cx - radius, cy + radius);
                        Tuple<double, double> right_top = new Tuple<double, double>(cx + radius, cy - radius);
                        Tuple<double, double> right_bottom = new Tuple<double, double>(cx + radius, cy + radius);
                        if (radius > SMALL_CIRCLE_LIMIT)
                        {
                            // Four segments, one per side of the square (left, bottom, right and
                            // top), all tagged with the same circle, so a large circle is counted
                            // four times in anything that counts segments.
                            FSharpList<Segment> segments =
                                FSharpList<Segment>.Cons(new Segment(obj, left_top, left_bottom),
                                FSharpList<Segment>.Cons(new Segment(obj, left_bottom, right_bottom),
                                FSharpList<Segment>.Cons(new Segment(obj, right_top, right_bottom),
                                FSharpList<Segment>.Cons(new Segment(obj, left_top, right_top), board_segments))));
                            return new Tuple<FSharpList<Segment>, FSharpList<CFEngineObject>>(segments, other_objects);
                        }
                        // A small circle contributes only the diagonal from left_top to
                        // right_bottom; radius 1 at (0, 0) gives the segment from (-1, -1) to (1,
                        // 1).
                        return new Tuple<FSharpList<Segment>, FSharpList<CFEngineObject>>(
                            FSharpList<Segment>.Cons(new Segment(obj, left_top, right_bottom), board_segments),
                            other_objects);
                    }
                    // Board objects that are neither traces nor circles produce no segment and are
                    // not kept anywhere.
                    return unchanged;
                }
                // Objects on any non-board layer are kept whole in other_objects rather than being
                // turned into segments.
                return new Tuple<FSharpList<Segment>, FSharpList<CFEngineObject>>(board_segments, FSharpList<CFEngineObject>.Cons(obj, other_objects));
            }
        }

        /// <summary>
        /// Two-argument minimum step for folding a list of distances; on a tie the running minimum
        /// is kept.
        /// </summary>
        internal sealed class MinDistanceFolder : OptimizedClosures.FSharpFunc<double, double, double>
        {
            internal MinDistanceFolder()
            {
            }

            public override double Invoke(double min_dist, double dist)
            {
                if (dist < min_dist)
                    return dist;
                return min_dist;
            }

            /// <summary>
            /// Stateless, so one shared instance serves every fold.
            /// </summary>
            internal static readonly MinDistanceFolder Instance = new MinDistanceFolder();
        }

        /// <summary>
        /// First level of a two-step type function whose fully specialized result is a
        /// SegmentDistanceClosure; it captures no values, only serving as the parent link.
        /// </summary>
        internal sealed class IdentityTypeFunc : FSharpTypeFunc
        {
            internal IdentityTypeFunc()
            {
            }

            public override object Specialize<T1>()
            {
                return new SpecializedIdentityTypeFunc<T1>(this);
            }

            internal static readonly IdentityTypeFunc Instance = new IdentityTypeFunc();
        }

        /// <summary>
        /// Second specialization level: fixes the owner type of the second segment and returns the
        /// distance closure for that pair of owner types.
        /// </summary>
        internal sealed class SpecializedIdentityTypeFunc<T1> : FSharpTypeFunc
        {
            public IdentityTypeFunc Parent;

            internal SpecializedIdentityTypeFunc(IdentityTypeFunc parent)
            {
                Parent = parent;
            }

            public override object Specialize<T2>()
            {
                return new SegmentDistanceClosure<T1, T2>(Parent, this);
            }
        }

        /// <summary>
        /// Distance between two segments measured only at their endpoints: the smallest of the four
        /// start and end pair distances. Interior points are not considered, so two segments that
        /// cross in their middles still get a positive value.
        /// </summary>
        internal sealed class SegmentDistanceClosure<T1, T2> : OptimizedClosures.FSharpFunc<Tuple<T1, Tuple<double, double>, Tuple<double, double>>, Tuple<T2, Tuple<double, double>, Tuple<double, double>>, double>
        {
            public IdentityTypeFunc TypeFunc;
            public SpecializedIdentityTypeFunc<T1> SpecializedTypeFunc;

            internal SegmentDistanceClosure(IdentityTypeFunc typeFunc, SpecializedIdentityTypeFunc<T1> specializedTypeFunc)
            {
                TypeFunc = typeFunc;
                SpecializedTypeFunc = specializedTypeFunc;
            }

            public override double Invoke(Tuple<T1, Tuple<double, double>, Tuple<double, double>> segA, Tuple<T2, Tuple<double, double>, Tuple<double, double>> segB)
            {
                Tuple<double, double> startA = segA.Item2;
                Tuple<double, double> endA = segA.Item3;
                Tuple<double, double> startB = segB.Item2;
                Tuple<double, double> endB = segB.Item3;
                // For A from (0, 0) to (10, 0) and B from (12, 0) to (20, 0) the list holds 12,
                // 20, 2 and 10, and the fold returns 2.
                FSharpList<double> distances =
                    FSharpList<double>.Cons(GEOMCALC.GetDistanceBetweenPoints(startA, startB),
                    FSharpList<double>.Cons(GEOMCALC.GetDistanceBetweenPoints(startA, endB),
                    FSharpList<double>.Cons(GEOMCALC.GetDistanceBetweenPoints(endA, startB),
                    FSharpList<double>.Cons(GEOMCALC.GetDistanceBetweenPoints(endA, endB), FSharpList<double>.Empty))));
                // Seeding the fold with the list head keeps the result one of the four actual
                // distances; the head is then compared with itself once, which does not change the
                // minimum.
                return ListModule.Fold<double, double>(MinDistanceFolder.Instance, distances[0], distances);
            }
        }

        /// <summary>
        /// Fold step that sums the endpoint distance from one fixed segment to every other segment
        /// in a list. Entries equal to the fixed segment are skipped, so it is not measured against
        /// itself.
        /// </summary>
        internal sealed class SegmentMinDistanceFolder : OptimizedClosures.FSharpFunc<double, Segment, double>
        {
            public FSharpTypeFunc GetMinDist;
            public Segment segment;

            internal SegmentMinDistanceFolder(FSharpTypeFunc GetMinDist, Segment segment)
            {
                this.GetMinDist = GetMinDist;
                this.segment = segment;
            }

            public override double Invoke(double result, Segment curr_segment)
            {
                // Equality needs the same owning object and identical start and end coordinates;
                // any other entry with the same owner and exactly the same coordinates is skipped
                // as well.
                bool same_segment =
                    LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<CFEngineObject>(curr_segment.Item1, segment.Item1)
                    && curr_segment.Item2.Item1 == segment.Item2.Item1
                    && curr_segment.Item2.Item2 == segment.Item2.Item2
                    && curr_segment.Item3.Item1 == segment.Item3.Item1
                    && curr_segment.Item3.Item2 == segment.Item3.Item2;
                if (same_segment)
                    return result;

                // The distance closure is obtained again from the type function on every call, by
                // specializing both owner types to CFEngineObject.
                FSharpFunc<Segment, FSharpFunc<Segment, double>> min_dist =
                    (FSharpFunc<Segment, FSharpFunc<Segment, double>>)((FSharpTypeFunc)GetMinDist.Specialize<CFEngineObject>()).Specialize<CFEngineObject>();
                return result + FSharpFunc<Segment, Segment>.InvokeFast(min_dist, segment, curr_segment);
            }
        }

        /// <summary>
        /// Fold step that pairs each segment with its average endpoint distance to the other
        /// entries of board_segments, giving (segment, average) tuples. Results are consed, so they
        /// come out in reverse order of the input.
        /// </summary>
        internal sealed class SegmentAverager : OptimizedClosures.FSharpFunc<FSharpList<Tuple<Segment, double>>, Segment, FSharpList<Tuple<Segment, double>>>
        {
            public FSharpList<Segment> board_segments;
            public int segments_count;
            public FSharpTypeFunc GetMinDist;

            internal SegmentAverager(FSharpList<Segment> board_segments, int segments_count, FSharpTypeFunc GetMinDist)
            {
                this.board_segments = board_segments;
                this.segments_count = segments_count;
                this.GetMinDist = GetMinDist;
            }

            public override FSharpList<Tuple<Segment, double>> Invoke(FSharpList<Tuple<Segment, double>> result, Segment segment)
            {
                // Total over board_segments, leaving out the segment itself; for three segments
                // where the other two are 2 and 4 away, the total is 6.
                double total_dist = ListModule.Fold<Segment, double>(new SegmentMinDistanceFolder(GetMinDist, segment), 0d, board_segments);
                // Divides by one less than segments_count because the segment itself was left out,
                // so the example gives 6 / 2 = 3; segments_count has to equal the length of
                // board_segments for this to be a true mean.
                double avg_dist = total_dist / (segments_count - 1);
                return FSharpList<Tuple<Segment, double>>.Cons(new Tuple<Segment, double>(segment, avg_dist), result);
            }
        }

        /// <summary>
        /// Key function that turns a (segment, average distance) tuple into its negated distance,
        /// so an ascending sort on it puts the largest average first.
        /// </summary>
        internal sealed class NegateDistance : FSharpFunc<Tuple<Segment, double>, double>
        {
            internal NegateDistance()
            {
            }

            public override double Invoke(Tuple<Segment, double> tupledArg)
            {
                return -tupledArg.Item2;
            }

            internal static readonly NegateDistance Instance = new NegateDistance();
        }

        /// <summary>
        /// Root of a three-level type function that ends in RemoteSegmentFilter; it captures the
        /// remoteness factor and the smallest average distance, which each level passes on
        /// unchanged to the next.
        /// </summary>
        internal sealed class AverageDistanceFilterTypeFunc : FSharpTypeFunc
        {
            public double AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR;
            public double min_avg_dist;

            internal AverageDistanceFilterTypeFunc(double AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR, double min_avg_dist)
            {
                this.AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR = AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR;
                this.min_avg_dist = min_avg_dist;
            }

            public override object Specialize<T1>()
            {
                return new SpecializedAverageDistanceFilter<T1>(AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR, min_avg_dist, this);
            }
        }

        /// <summary>
        /// Second level: fixes the owner type and forwards both captured numbers plus the root
        /// link.
        /// </summary>
        internal sealed class SpecializedAverageDistanceFilter<T1> : FSharpTypeFunc
        {
            public double AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR;
            public double min_avg_dist;
            public AverageDistanceFilterTypeFunc Parent;

            internal SpecializedAverageDistanceFilter(double AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR, double min_avg_dist, AverageDistanceFilterTypeFunc parent)
            {
                this.AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR = AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR;
                this.min_avg_dist = min_avg_dist;
                Parent = parent;
            }

            public override object Specialize<T2>()
            {
                return new SpecializedAverageDistanceFilter2<T1, T2>(AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR, min_avg_dist, Parent, this);
            }
        }

        /// <summary>
        /// Third level: fixes the type of the segment's start point; its Specialize fixes the end
        /// point type and builds the filter with links to every level above.
        /// </summary>
        internal sealed class SpecializedAverageDistanceFilter2<T1, T2> : FSharpTypeFunc
        {
            public double AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR;
            public double min_avg_dist;
            public AverageDistanceFilterTypeFunc Parent;
            public SpecializedAverageDistanceFilter<T1> ParentSpecialized;

            internal SpecializedAverageDistanceFilter2(double AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR, double min_avg_dist, AverageDistanceFilterTypeFunc parent, SpecializedAverageDistanceFilter<T1> parentSpecialized)
            {
                this.AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR = AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR;
                this.min_avg_dist = min_avg_dist;
                Parent = parent;
                ParentSpecialized = parentSpecialized;
            }

            public override object Specialize<T3>()
            {
                return new RemoteSegmentFilter<T1, T2, T3>(AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR, min_avg_dist, Parent, ParentSpecialized, this);
            }
        }

        /// <summary>
        /// Fold step that splits (segment, average distance) pairs into remote and near lists of
        /// owning objects, comparing each average with the smallest average among the segments.
        /// </summary>
        internal sealed class RemoteSegmentFilter<T1, T2, T3> : OptimizedClosures.FSharpFunc<Tuple<FSharpList<T1>, FSharpList<T1>>, Tuple<Tuple<T1, T2, T3>, double>, Tuple<FSharpList<T1>, FSharpList<T1>>>
        {
            public double AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR;
            public double min_avg_dist;
            public AverageDistanceFilterTypeFunc Parent;
            public SpecializedAverageDistanceFilter<T1> ParentSpecialized;
            public SpecializedAverageDistanceFilter2<T1, T2> ParentSpecializedTwice;

            internal RemoteSegmentFilter(double AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR, double min_avg_dist, AverageDistanceFilterTypeFunc parent, SpecializedAverageDistanceFilter<T1> parentSpecialized, SpecializedAverageDistanceFilter2<T1, T2> parentSpecializedTwice)
            {
                this.AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR = AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR;
                this.min_avg_dist = min_avg_dist;
                Parent = parent;
                ParentSpecialized = parentSpecialized;
                ParentSpecializedTwice = parentSpecializedTwice;
            }

            public override Tuple<FSharpList<T1>, FSharpList<T1>> Invoke(Tuple<FSharpList<T1>, FSharpList<T1>> tupledArg, Tuple<Tuple<T1, T2, T3>, double> segment_dist)
            {
                // The thresholds are read from the root reached through the parent links; they
                // hold the same values as this instance's own fields, since each level passes them
                // down unchanged.
                AverageDistanceFilterTypeFunc root = ParentSpecializedTwice.ParentSpecialized.Parent;
                FSharpList<T1> remote = tupledArg.Item1;
                FSharpList<T1> near = tupledArg.Item2;
                T1 obj = segment_dist.Item1.Item1;
                double avg_dist = segment_dist.Item2;

                // Default result: the object goes to the front of the near list.
                Tuple<FSharpList<T1>, FSharpList<T1>> kept_near = new Tuple<FSharpList<T1>, FSharpList<T1>>(remote, FSharpList<T1>.Cons(obj, near));
                // When the smallest average is 0.001 inch or less, converted to native units, the
                // ratio test is skipped and every object counts as near; this also avoids dividing
                // by a zero minimum.
                if (root.min_avg_dist <= inch.to_native(0.001))
                    return kept_near;
                // Remote means more than factor times the smallest average: with min_avg_dist 2
                // and factor 3, an average of 7 gives 3.5 and goes to remote, while 6 gives
                // exactly 3 and stays near.
                if (avg_dist / root.min_avg_dist > root.AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR)
                    return new Tuple<FSharpList<T1>, FSharpList<T1>>(FSharpList<T1>.Cons(obj, remote), near);
                return kept_near;
            }
        }

        /// <summary>
        /// Same fold step as UnionRectClosure: each call widens the running rectangle by one object
        /// through CFDesignRuleCheck.UnionRects.
        /// </summary>
        internal sealed class UnionRectClosureWithRuleCheck : OptimizedClosures.FSharpFunc<FRECTD, CFEngineObject, FRECTD>
        {
            public CFDesignRuleCheck RuleCheck;

            internal UnionRectClosureWithRuleCheck(CFDesignRuleCheck ruleCheck)
            {
                RuleCheck = ruleCheck;
            }

            public override FRECTD Invoke(FRECTD rect, CFEngineObject obj)
            {
                return RuleCheck.UnionRects(rect, obj);
            }
        }

        /// <summary>
        /// Fold step answering whether obj occurs in a list; once true the value stays true, but
        /// the fold still walks the whole list.
        /// </summary>
        internal sealed class ObjectPresenceFolder : OptimizedClosures.FSharpFunc<bool, CFEngineObject, bool>
        {
            public CFEngineObject obj;

            internal ObjectPresenceFolder(CFEngineObject obj)
            {
                this.obj = obj;
            }

            public override bool Invoke(bool present, CFEngineObject curr_obj)
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<CFEngineObject>(obj, curr_obj))
                    return true;
                return present;
            }
        }

        /// <summary>
        /// Fold step over a list of points that keeps the shortest distance from obj's temporary
        /// bound rectangle to any point. The first point sets the value, because the accumulator
        /// starts at the null_min_dist marker.
        /// </summary>
        internal sealed class MinDistanceToBoardClosure : OptimizedClosures.FSharpFunc<double, Tuple<double, double>, double>
        {
            public CFEngineObject obj;
            public double null_min_dist;

            internal MinDistanceToBoardClosure(CFEngineObject obj, double null_min_dist)
            {
                this.obj = obj;
                this.null_min_dist = null_min_dist;
            }

            public override double Invoke(double curr_min_dist, Tuple<double, double> curr_point)
            {
                double dist = obj.GetTempBoundRect.GetDistanceToPoint(curr_point);
                // A running value equal to the marker means no distance has been taken yet, so the
                // first distance replaces it regardless of size.
                if (curr_min_dist == null_min_dist)
                    return dist;
                if (dist < curr_min_dist)
                    return dist;
                return curr_min_dist;
            }
        }

        /// <summary>
        /// Fold step that collects objects lying farther than distance_limit from every point of
        /// BoardRect. Objects already collected are skipped, so an object offered twice appears
        /// only once; new ones are consed onto the front.
        /// </summary>
        internal sealed class FarAwaySegmentFilter : OptimizedClosures.FSharpFunc<FSharpList<CFEngineObject>, CFEngineObject, FSharpList<CFEngineObject>>
        {
            public FRECTD BoardRect;
            public double distance_limit;

            internal FarAwaySegmentFilter(FRECTD BoardRect, double distance_limit)
            {
                this.BoardRect = BoardRect;
                this.distance_limit = distance_limit;
            }

            public override FSharpList<CFEngineObject> Invoke(FSharpList<CFEngineObject> far_away_segments, CFEngineObject obj)
            {
                // -1 marks an empty minimum for MinDistanceToBoardClosure; if BoardRect.points is
                // empty the fold returns -1, which a non-negative limit never falls below, so
                // nothing is added.
                double null_min_dist = -1d;
                bool present = ListModule.Fold<CFEngineObject, bool>(new ObjectPresenceFolder(obj), false, far_away_segments);
                if (present)
                    return far_away_segments;

                // Nearest of the points of BoardRect to the object's temporary bound rectangle;
                // distances 5, 8, 3 and 9 give 3.
                double min_dist = ListModule.Fold<Tuple<double, double>, double>(new MinDistanceToBoardClosure(obj, null_min_dist), null_min_dist, BoardRect.points);
                // The test is strict, so an object exactly distance_limit away is not collected;
                // with limit 4, the example minimum of 3 leaves the list unchanged.
                if (min_dist > distance_limit)
                    return FSharpList<CFEngineObject>.Cons(obj, far_away_segments);
                return far_away_segments;
            }
        }

        /// <summary>
        /// Reporter taking a check id, a message and an object pair and forwarding them to
        /// CFDesignRuleCheck.AddError with the pair split into its two objects; F# unit is returned
        /// as null.
        /// </summary>
        internal sealed class DrcErrorReporter : OptimizedClosures.FSharpFunc<int, string, ObjectPair, Unit>
        {
            public CFDesignRuleCheck RuleCheck;

            internal DrcErrorReporter(CFDesignRuleCheck ruleCheck)
            {
                RuleCheck = ruleCheck;
            }

            public override Unit Invoke(int drc_check_id, string message, ObjectPair tupledArg)
            {
                RuleCheck.AddError(drc_check_id, message, tupledArg.Item1, tupledArg.Item2);
                return null;
            }
        }

        /// <summary>
        /// Adapts a handler of engine object pairs to footprint pairs by rebuilding the tuple with
        /// the footprints typed as CFEngineObject, since .NET tuple classes of the two element
        /// types are not assignable to each other.
        /// </summary>
        internal sealed class FootprintPairObjectClosure : FSharpFunc<FootprintPair, Unit>
        {
            public FSharpFunc<ObjectPair, Unit> Inner;

            internal FootprintPairObjectClosure(FSharpFunc<ObjectPair, Unit> inner)
            {
                Inner = inner;
            }

            public override Unit Invoke(FootprintPair tupledArg)
            {
                return Inner.Invoke(new ObjectPair(tupledArg.Item1, tupledArg.Item2));
            }
        }

        /// <summary>
        /// Middle link of the adapter chain: once the message is applied, the resulting object-pair
        /// handler is wrapped so it accepts footprint pairs.
        /// </summary>
        internal sealed class FootprintPairCurriedClosure : FSharpFunc<string, FSharpFunc<FootprintPair, Unit>>
        {
            public FSharpFunc<string, FSharpFunc<ObjectPair, Unit>> Inner;

            internal FootprintPairCurriedClosure(FSharpFunc<string, FSharpFunc<ObjectPair, Unit>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<FootprintPair, Unit> Invoke(string message)
            {
                return new FootprintPairObjectClosure(Inner.Invoke(message));
            }
        }

        /// <summary>
        /// Outer link: applying the check id yields a message step whose last stage accepts
        /// footprint pairs, turning an int -&gt; string -&gt; object-pair reporter into an int
        /// -&gt; string -&gt; footprint-pair one.
        /// </summary>
        internal sealed class FootprintPairCurriedClosure2 : FSharpFunc<int, FSharpFunc<string, FSharpFunc<FootprintPair, Unit>>>
        {
            public FSharpFunc<int, FSharpFunc<string, FSharpFunc<ObjectPair, Unit>>> Inner;

            internal FootprintPairCurriedClosure2(FSharpFunc<int, FSharpFunc<string, FSharpFunc<ObjectPair, Unit>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<FootprintPair, Unit>> Invoke(int drc_check_id)
            {
                return new FootprintPairCurriedClosure(Inner.Invoke(drc_check_id));
            }
        }

        /// <summary>
        /// Fold step that sets the first footprint of a list apart and looks for the first later
        /// footprint with the same name. The accumulator is (same_name, rest): same_name grows to
        /// at most two entries, and every footprint after the first is consed onto rest, whether it
        /// matched or not.
        /// </summary>
        internal sealed class DuplicateFootprintGrouper : OptimizedClosures.FSharpFunc<Tuple<FSharpList<CFEngineFootprintPCB>, FSharpList<CFEngineFootprintPCB>>, CFEngineFootprintPCB, Tuple<FSharpList<CFEngineFootprintPCB>, FSharpList<CFEngineFootprintPCB>>>
        {
            internal DuplicateFootprintGrouper()
            {
            }

            public override Tuple<FSharpList<CFEngineFootprintPCB>, FSharpList<CFEngineFootprintPCB>> Invoke(Tuple<FSharpList<CFEngineFootprintPCB>, FSharpList<CFEngineFootprintPCB>> tupledArg, CFEngineFootprintPCB footprint)
            {
                FSharpList<CFEngineFootprintPCB> same_name = tupledArg.Item1;
                FSharpList<CFEngineFootprintPCB> rest = tupledArg.Item2;
                // The first footprint seen seeds same_name and is the only one kept out of rest.
                if (same_name.IsEmpty)
                    return new Tuple<FSharpList<CFEngineFootprintPCB>, FSharpList<CFEngineFootprintPCB>>(FSharpList<CFEngineFootprintPCB>.Cons(footprint, same_name), rest);

                string name = footprint.GetNameUpperClear;
                string first_name = same_name[0].GetNameUpperClear;
                // Names are compared through GetNameUpperClear; a match counts only while
                // same_name still holds just the first footprint and its name is not empty, so
                // footprints with empty names never pair and later namesakes are ignored.
                bool duplicate = ListModule.Length(same_name) == 1 && string.Equals(name, first_name) && !string.Equals(first_name, "");
                // A match is added to same_name and also to rest, so it is compared again with the
                // remaining footprints in the next pass.
                if (duplicate)
                    return new Tuple<FSharpList<CFEngineFootprintPCB>, FSharpList<CFEngineFootprintPCB>>(FSharpList<CFEngineFootprintPCB>.Cons(footprint, same_name), FSharpList<CFEngineFootprintPCB>.Cons(footprint, rest));
                return new Tuple<FSharpList<CFEngineFootprintPCB>, FSharpList<CFEngineFootprintPCB>>(same_name, FSharpList<CFEngineFootprintPCB>.Cons(footprint, rest));
            }

            internal static readonly DuplicateFootprintGrouper Instance = new DuplicateFootprintGrouper();
        }

        /// <summary>
        /// Finds pairs of footprints with equal non-empty names in repeated passes: each pass pairs
        /// the head of the list with its first later namesake and drops only the head. For
        /// footprints a1, a2 and a3 all named A, pass one gives (a2, a1) and leaves [a3, a2], pass
        /// two gives (a2, a3) and leaves [a2], and the loop returns [(a2, a3), (a2, a1)].
        /// </summary>
        internal sealed class DuplicateFootprintFinder : OptimizedClosures.FSharpFunc<FSharpList<CFEngineFootprintPCB>, FSharpList<FootprintPair>, FSharpList<FootprintPair>>
        {
            internal DuplicateFootprintFinder()
            {
            }

            public override FSharpList<FootprintPair> Invoke(FSharpList<CFEngineFootprintPCB> curr_footprints, FSharpList<FootprintPair> dupes)
            {
                while (true)
                {
                    // A list of fewer than two footprints cannot hold a pair; since each pass
                    // shortens the list by exactly one, this is also what ends the loop.
                    if (ListModule.Length(curr_footprints) < 2)
                        return dupes;

                    // rest comes back reversed, so consecutive passes scan the remaining
                    // footprints in alternating order.
                    Tuple<FSharpList<CFEngineFootprintPCB>, FSharpList<CFEngineFootprintPCB>> grouped = ListModule.Fold<CFEngineFootprintPCB, Tuple<FSharpList<CFEngineFootprintPCB>, FSharpList<CFEngineFootprintPCB>>>(
                        DuplicateFootprintGrouper.Instance,
                        new Tuple<FSharpList<CFEngineFootprintPCB>, FSharpList<CFEngineFootprintPCB>>(FSharpList<CFEngineFootprintPCB>.Empty, FSharpList<CFEngineFootprintPCB>.Empty),
                        curr_footprints);
                    FSharpList<CFEngineFootprintPCB> same_name = grouped.Item1;
                    FSharpList<CFEngineFootprintPCB> rest = grouped.Item2;
                    // A pair is recorded only when a namesake was found; otherwise the head is
                    // dropped without a pair.
                    if (ListModule.Length(same_name) == 2)
                        dupes = FSharpList<FootprintPair>.Cons(new FootprintPair(same_name[0], same_name[1]), dupes);
                    // The next pass works on every footprint but the head, so n footprints take n
                    // - 1 passes of one fold each.
                    curr_footprints = rest;
                }
            }

            internal static readonly DuplicateFootprintFinder Instance = new DuplicateFootprintFinder();
        }

        /// <summary>
        /// Same forwarding reporter as DrcErrorReporter, bound to its own CFDesignRuleCheck
        /// instance.
        /// </summary>
        internal sealed class DrcErrorReporterWithRuleCheck : OptimizedClosures.FSharpFunc<int, string, ObjectPair, Unit>
        {
            public CFDesignRuleCheck RuleCheck;

            internal DrcErrorReporterWithRuleCheck(CFDesignRuleCheck ruleCheck)
            {
                RuleCheck = ruleCheck;
            }

            public override Unit Invoke(int drc_check_id, string message, ObjectPair tupledArg)
            {
                RuleCheck.AddError(drc_check_id, message, tupledArg.Item1, tupledArg.Item2);
                return null;
            }
        }

        /// <summary>
        /// Same adapter as FootprintPairObjectClosure: rebuilds a footprint pair as an engine
        /// object pair before calling Inner.
        /// </summary>
        internal sealed class FootprintPairObjectClosure2 : FSharpFunc<FootprintPair, Unit>
        {
            public FSharpFunc<ObjectPair, Unit> Inner;

            internal FootprintPairObjectClosure2(FSharpFunc<ObjectPair, Unit> inner)
            {
                Inner = inner;
            }

            public override Unit Invoke(FootprintPair tupledArg)
            {
                return Inner.Invoke(new ObjectPair(tupledArg.Item1, tupledArg.Item2));
            }
        }

        /// <summary>
        /// Same middle link as FootprintPairCurriedClosure, ending in FootprintPairObjectClosure2.
        /// </summary>
        internal sealed class FootprintPairCurriedClosure3 : FSharpFunc<string, FSharpFunc<FootprintPair, Unit>>
        {
            public FSharpFunc<string, FSharpFunc<ObjectPair, Unit>> Inner;

            internal FootprintPairCurriedClosure3(FSharpFunc<string, FSharpFunc<ObjectPair, Unit>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<FootprintPair, Unit> Invoke(string message)
            {
                return new FootprintPairObjectClosure2(Inner.Invoke(message));
            }
        }

        /// <summary>
        /// Same outer link as FootprintPairCurriedClosure2, ending in FootprintPairCurriedClosure3.
        /// </summary>
        internal sealed class FootprintPairCurriedClosure4 : FSharpFunc<int, FSharpFunc<string, FSharpFunc<FootprintPair, Unit>>>
        {
            public FSharpFunc<int, FSharpFunc<string, FSharpFunc<ObjectPair, Unit>>> Inner;

            internal FootprintPairCurriedClosure4(FSharpFunc<int, FSharpFunc<string, FSharpFunc<ObjectPair, Unit>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<FootprintPair, Unit>> Invoke(int drc_check_id)
            {
                return new FootprintPairCurriedClosure3(Inner.Invoke(drc_check_id));
            }
        }

        /// <summary>
        /// Type function whose two specializations, key type then item type, produce the
        /// OrientGrouper step.
        /// </summary>
        internal sealed class OrientKeyTypeFunc : FSharpTypeFunc
        {
            internal OrientKeyTypeFunc()
            {
            }

            public override object Specialize<TKey>()
            {
                return new SpecializedOrientKeyTypeFunc<TKey>(this);
            }

            internal static readonly OrientKeyTypeFunc Instance = new OrientKeyTypeFunc();
        }

        /// <summary>
        /// Second step: fixes the item type and returns the grouping closure.
        /// </summary>
        internal sealed class SpecializedOrientKeyTypeFunc<TKey> : FSharpTypeFunc
        {
            public OrientKeyTypeFunc Parent;

            internal SpecializedOrientKeyTypeFunc(OrientKeyTypeFunc parent)
            {
                Parent = parent;
            }

            public override object Specialize<TItem>()
            {
                return new OrientGrouper<TKey, TItem>(Parent, this);
            }
        }

        /// <summary>
        /// Groups a key-sorted list of (orientation key, item) pairs into (key, items) groups, one
        /// per run of equal keys. The first argument is the state (current key, finished groups,
        /// current group), and the loop consumes the list head only when it joins the current
        /// group. Groups and the items inside each come out in reverse order.
        /// </summary>
        internal sealed class OrientGrouper<TKey, TItem> : OptimizedClosures.FSharpFunc<Tuple<FSharpOption<TKey>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>>, FSharpList<Tuple<FSharpOption<TKey>, TItem>>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>>
        {
            public OrientKeyTypeFunc Parent;
            public SpecializedOrientKeyTypeFunc<TKey> ParentSpecialized;

            internal OrientGrouper(OrientKeyTypeFunc parent, SpecializedOrientKeyTypeFunc<TKey> parentSpecialized)
            {
                Parent = parent;
                ParentSpecialized = parentSpecialized;
            }

            public override FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>> Invoke(Tuple<FSharpOption<TKey>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>> tupledArg, FSharpList<Tuple<FSharpOption<TKey>, TItem>> footprint_orients)
            {
                while (true)
                {
                    FSharpOption<TKey> curr_orient = tupledArg.Item1;
                    FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>> groups = tupledArg.Item2;
                    FSharpList<TItem> curr_group = tupledArg.Item3;
                    // Built in every round as the result of closing the current group, and used
                    // both at the end and when the key changes.
                    FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>> closed_groups =
                        FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>.Cons(new Tuple<FSharpOption<TKey>, FSharpList<TItem>>(curr_orient, curr_group), groups);

                    // At the end the open group is closed and added; the current group is empty
                    // here only when the input list was empty, since a key change never consumes
                    // the head.
                    if (footprint_orients.IsEmpty)
                    {
                        if (curr_group.IsEmpty)
                            return FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>.Empty;
                        return closed_groups;
                    }

                    Tuple<FSharpOption<TKey>, TItem> head = footprint_orients[0];
                    FSharpOption<TKey> orient = head.Item1;
                    TItem item = head.Item2;
                    // F# represents None as null, so a current key of None, as in the starting
                    // state, accepts any key. Because None sorts before Some, a run of None items
                    // merges with the first Some key after it, and the group takes that key.
                    bool same_orient =
                        LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<TKey>>(curr_orient, orient)
                        || LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<TKey>>(curr_orient, null);
                    if (same_orient)
                    {
                        // The item joins the group, and the current key becomes its key.
                        tupledArg = new Tuple<FSharpOption<TKey>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>>(orient, groups, FSharpList<TItem>.Cons(item, curr_group));
                        footprint_orients = ListModule.Tail(footprint_orients);
                    }
                    else
                    {
                        // A different key closes the group and starts an empty one with the new
                        // key without consuming the head, so the next round adds the head to the
                        // new group.
                        tupledArg = new Tuple<FSharpOption<TKey>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>>(orient, closed_groups, FSharpList<TItem>.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Type function whose two specializations, key type then item type, produce the
        /// OrientFolder step.
        /// </summary>
        internal sealed class OrientFolderTypeFunc : FSharpTypeFunc
        {
            internal OrientFolderTypeFunc()
            {
            }

            public override object Specialize<TKey>()
            {
                return new SpecializedOrientFolderTypeFunc<TKey>(this);
            }

            internal static readonly OrientFolderTypeFunc Instance = new OrientFolderTypeFunc();
        }

        /// <summary>
        /// Second step: fixes the item type and returns the folding closure.
        /// </summary>
        internal sealed class SpecializedOrientFolderTypeFunc<TKey> : FSharpTypeFunc
        {
            public OrientFolderTypeFunc Parent;

            internal SpecializedOrientFolderTypeFunc(OrientFolderTypeFunc parent)
            {
                Parent = parent;
            }

            public override object Specialize<TItem>()
            {
                return new OrientFolder<TKey, TItem>(Parent, this);
            }
        }

        /// <summary>
        /// Given groups sorted largest first, returns the items of every group except the first,
        /// that is, those not sharing the most common orientation key. The state is (main key,
        /// collected items), and the starting key is None.
        /// </summary>
        internal sealed class OrientFolder<TKey, TItem> : OptimizedClosures.FSharpFunc<Tuple<FSharpOption<TKey>, FSharpList<TItem>>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>>
        {
            public OrientFolderTypeFunc Parent;
            public SpecializedOrientFolderTypeFunc<TKey> ParentSpecialized;

            internal OrientFolder(OrientFolderTypeFunc parent, SpecializedOrientFolderTypeFunc<TKey> parentSpecialized)
            {
                Parent = parent;
                ParentSpecialized = parentSpecialized;
            }

            public override FSharpList<TItem> Invoke(Tuple<FSharpOption<TKey>, FSharpList<TItem>> tupledArg, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>> footprint_orients)
            {
                while (true)
                {
                    FSharpOption<TKey> main_orient = tupledArg.Item1;
                    FSharpList<TItem> result = tupledArg.Item2;
                    if (footprint_orients.IsEmpty)
                        return result;

                    Tuple<FSharpOption<TKey>, FSharpList<TItem>> head = footprint_orients[0];
                    FSharpOption<TKey> orient = head.Item1;
                    FSharpList<TItem> items = head.Item2;
                    // The first group always matches the None starting key, so its key becomes the
                    // main key and its items are left out; a later group whose key equals the main
                    // key is left out too.
                    bool same_orient =
                        LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<TKey>>(main_orient, orient)
                        || LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<TKey>>(main_orient, null);
                    // A matching group only updates the main key; any other group has its items
                    // placed in front of those collected so far.
                    if (same_orient)
                        tupledArg = new Tuple<FSharpOption<TKey>, FSharpList<TItem>>(orient, result);
                    else
                        tupledArg = new Tuple<FSharpOption<TKey>, FSharpList<TItem>>(main_orient, ListModule.Append(items, result));
                    // Each round consumes exactly one group, so the loop ends after one pass over
                    // the list.
                    footprint_orients = ListModule.Tail(footprint_orients);
                }
            }
        }

        /// <summary>
        /// Key selector returning the orientation option; sorting by it makes equal keys adjacent,
        /// with None ahead of every Some.
        /// </summary>
        internal sealed class OptionKeySelector<TKey, TItem> : FSharpFunc<Tuple<FSharpOption<TKey>, TItem>, FSharpOption<TKey>>
        {
            internal OptionKeySelector()
            {
            }

            public override FSharpOption<TKey> Invoke(Tuple<FSharpOption<TKey>, TItem> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly OptionKeySelector<TKey, TItem> Instance = new OptionKeySelector<TKey, TItem>();
        }

        /// <summary>
        /// Sort key of a group's negated item count, so an ascending sort puts the largest group
        /// first.
        /// </summary>
        internal sealed class NegativeCountKey<TKey, TItem> : FSharpFunc<Tuple<FSharpOption<TKey>, FSharpList<TItem>>, int>
        {
            internal NegativeCountKey()
            {
            }

            public override int Invoke(Tuple<FSharpOption<TKey>, FSharpList<TItem>> tupledArg)
            {
                return -ListModule.Length(tupledArg.Item2);
            }

            internal static readonly NegativeCountKey<TKey, TItem> Instance = new NegativeCountKey<TKey, TItem>();
        }

        /// <summary>
        /// Type function that captures the grouping and leave-out type functions plus the result
        /// gathered so far; specializing it on the key type gives the OrientSorter for one run of
        /// footprints.
        /// </summary>
        internal sealed class OrientSorterTypeFunc<TItem> : FSharpTypeFunc
        {
            public FSharpTypeFunc FoldOrients;
            public FSharpTypeFunc LeaveNotUniformlyOriented;
            public FSharpList<TItem> result_all;

            internal OrientSorterTypeFunc(FSharpTypeFunc FoldOrients, FSharpTypeFunc LeaveNotUniformlyOriented, FSharpList<TItem> result_all)
            {
                this.FoldOrients = FoldOrients;
                this.LeaveNotUniformlyOriented = LeaveNotUniformlyOriented;
                this.result_all = result_all;
            }

            public override object Specialize<TKey>()
            {
                return new OrientSorter<TItem, TKey>(FoldOrients, LeaveNotUniformlyOriented, result_all, this);
            }
        }

        /// <summary>
        /// For one run of items, returns those whose orientation key differs from the most common
        /// key, in front of result_all. The pipeline sorts by key, groups equal keys with
        /// OrientGrouper, sorts the groups by size, then lets OrientFolder drop the largest group.
        /// </summary>
        internal sealed class OrientSorter<TItem, TKey> : FSharpFunc<FSharpList<Tuple<FSharpOption<TKey>, TItem>>, FSharpList<TItem>>
        {
            public FSharpTypeFunc FoldOrients;
            public FSharpTypeFunc LeaveNotUniformlyOriented;
            public FSharpList<TItem> result_all;
            public OrientSorterTypeFunc<TItem> Parent;

            internal OrientSorter(FSharpTypeFunc FoldOrients, FSharpTypeFunc LeaveNotUniformlyOriented, FSharpList<TItem> result_all, OrientSorterTypeFunc<TItem> parent)
            {
                this.FoldOrients = FoldOrients;
                this.LeaveNotUniformlyOriented = LeaveNotUniformlyOriented;
                this.result_all = result_all;
                Parent = parent;
            }

            public override FSharpList<TItem> Invoke(FSharpList<Tuple<FSharpOption<TKey>, TItem>> footprint_orients)
            {
                OrientSorterTypeFunc<TItem> parent = Parent;
                // Sorting by key makes equal keys adjacent, which OrientGrouper requires, since it
                // only groups runs.
                FSharpList<Tuple<FSharpOption<TKey>, TItem>> sorted = ListModule.SortBy(OptionKeySelector<TKey, TItem>.Instance, footprint_orients);

                // Specializing FoldOrients on key and item types yields OrientGrouper as a curried
                // function.
                FSharpFunc<Tuple<FSharpOption<TKey>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>>, FSharpFunc<FSharpList<Tuple<FSharpOption<TKey>, TItem>>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>>> fold_orients =
                    (FSharpFunc<Tuple<FSharpOption<TKey>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>>, FSharpFunc<FSharpList<Tuple<FSharpOption<TKey>, TItem>>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>>>)((FSharpTypeFunc)parent.FoldOrients.Specialize<TKey>()).Specialize<TItem>();
                // Start state: no current key (None), no groups and an empty current group.
                Tuple<FSharpOption<TKey>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>> fold_start =
                    new Tuple<FSharpOption<TKey>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>>(null, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>.Empty, FSharpList<TItem>.Empty);
                // Keys 0, 0, 0 and 90 on items a, b, c and d give the groups (90, [d]) and (0, [c,
                // b, a]).
                FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>> groups = fold_orients.Invoke(fold_start).Invoke(sorted);

                // List.sortBy is stable, so groups of equal size keep their order from the
                // grouping step, which is reverse key order; with keys 0, 0, 90 and 90 the 90
                // group counts as the majority and the two 0 items are returned.
                FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>> by_count = ListModule.SortBy(NegativeCountKey<TKey, TItem>.Instance, groups);

                // Specializing LeaveNotUniformlyOriented yields OrientFolder as a curried
                // function.
                FSharpFunc<Tuple<FSharpOption<TKey>, FSharpList<TItem>>, FSharpFunc<FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>>> leave_not_uniform =
                    (FSharpFunc<Tuple<FSharpOption<TKey>, FSharpList<TItem>>, FSharpFunc<FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>>>)((FSharpTypeFunc)parent.LeaveNotUniformlyOriented.Specialize<TKey>()).Specialize<TItem>();
                Tuple<FSharpOption<TKey>, FSharpList<TItem>> leave_start = new Tuple<FSharpOption<TKey>, FSharpList<TItem>>(null, FSharpList<TItem>.Empty);

                // In the example the largest group (key 0) is dropped, so [d] is put in front of
                // the result gathered for earlier runs.
                return ListModule.Append(leave_not_uniform.Invoke(leave_start).Invoke(by_count), parent.result_all);
            }
        }

        /// <summary>
        /// Root type function for the by-type grouping step; it carries the two orientation type
        /// functions down to FootprintTypeGrouper.
        /// </summary>
        internal sealed class FootprintTypeGrouperTypeFunc : FSharpTypeFunc
        {
            public FSharpTypeFunc FoldOrients;
            public FSharpTypeFunc LeaveNotUniformlyOriented;

            internal FootprintTypeGrouperTypeFunc(FSharpTypeFunc FoldOrients, FSharpTypeFunc LeaveNotUniformlyOriented)
            {
                this.FoldOrients = FoldOrients;
                this.LeaveNotUniformlyOriented = LeaveNotUniformlyOriented;
            }

            public override object Specialize<TItem>()
            {
                return new SpecializedFootprintTypeGrouperTypeFunc<TItem>(FoldOrients, LeaveNotUniformlyOriented, this);
            }
        }

        /// <summary>
        /// Fixes the item type and passes both type functions and the root link on.
        /// </summary>
        internal sealed class SpecializedFootprintTypeGrouperTypeFunc<TItem> : FSharpTypeFunc
        {
            public FSharpTypeFunc FoldOrients;
            public FSharpTypeFunc LeaveNotUniformlyOriented;
            public FootprintTypeGrouperTypeFunc Parent;

            internal SpecializedFootprintTypeGrouperTypeFunc(FSharpTypeFunc FoldOrients, FSharpTypeFunc LeaveNotUniformlyOriented, FootprintTypeGrouperTypeFunc parent)
            {
                this.FoldOrients = FoldOrients;
                this.LeaveNotUniformlyOriented = LeaveNotUniformlyOriented;
                Parent = parent;
            }

            public override object Specialize<TKey>()
            {
                return new FootprintTypeGrouper<TItem, TKey>(FoldOrients, LeaveNotUniformlyOriented, Parent, this);
            }
        }

        /// <summary>
        /// Walks (footprint type, orientation key, item) triples, collects runs of equal footprint
        /// type, and for each run adds the items whose key differs from that run's most common key.
        /// Items of one type must be adjacent in the input; a type that appears in two separate
        /// runs is judged separately in each.
        /// </summary>
        internal sealed class FootprintTypeGrouper<TItem, TKey> : OptimizedClosures.FSharpFunc<Tuple<FootprintType, FSharpList<TItem>, FSharpList<Tuple<FSharpOption<TKey>, TItem>>>, FSharpList<Tuple<FootprintType, FSharpOption<TKey>, TItem>>, FSharpList<TItem>>
        {
            public FSharpTypeFunc FoldOrients;
            public FSharpTypeFunc LeaveNotUniformlyOriented;
            public FootprintTypeGrouperTypeFunc Parent;
            public SpecializedFootprintTypeGrouperTypeFunc<TItem> ParentSpecialized;

            internal FootprintTypeGrouper(FSharpTypeFunc FoldOrients, FSharpTypeFunc LeaveNotUniformlyOriented, FootprintTypeGrouperTypeFunc parent, SpecializedFootprintTypeGrouperTypeFunc<TItem> parentSpecialized)
            {
                this.FoldOrients = FoldOrients;
                this.LeaveNotUniformlyOriented = LeaveNotUniformlyOriented;
                Parent = parent;
                ParentSpecialized = parentSpecialized;
            }

            public override FSharpList<TItem> Invoke(Tuple<FootprintType, FSharpList<TItem>, FSharpList<Tuple<FSharpOption<TKey>, TItem>>> tupledArg, FSharpList<Tuple<FootprintType, FSharpOption<TKey>, TItem>> orients)
            {
                // The orientation type functions are read from the root; they are the same ones
                // this instance holds.
                FootprintTypeGrouperTypeFunc root = ParentSpecialized.Parent;
                while (true)
                {
                    FootprintType curr_type = tupledArg.Item1;
                    FSharpList<TItem> result = tupledArg.Item2;
                    FSharpList<Tuple<FSharpOption<TKey>, TItem>> curr_group = tupledArg.Item3;
                    // Rebuilt each round so that the sorter captures the current result and puts
                    // the next run's odd items in front of it.
                    FSharpTypeFunc sort_orients = new OrientSorterTypeFunc<TItem>(root.FoldOrients, root.LeaveNotUniformlyOriented, result);

                    // At the end the last run is judged; the current group is empty here only for
                    // an empty input, since a type change does not consume the head.
                    if (orients.IsEmpty)
                    {
                        if (curr_group.IsEmpty)
                            return FSharpList<TItem>.Empty;
                        // The sorter returns the last run's odd items in front of everything
                        // gathered before, and that list is the final answer.
                        return ((FSharpFunc<FSharpList<Tuple<FSharpOption<TKey>, TItem>>, FSharpList<TItem>>)sort_orients.Specialize<TKey>()).Invoke(curr_group);
                    }

                    Tuple<FootprintType, FSharpOption<TKey>, TItem> head = orients[0];
                    FootprintType footprint_type = head.Item1;
                    FSharpOption<TKey> orient = head.Item2;
                    TItem item = head.Item3;
                    // FootprintType.NONE is the starting type and matches any type, so the first
                    // triple always opens a group; likewise a run of NONE triples merges with the
                    // run that follows it.
                    bool same_type =
                        footprint_type.Equals(curr_type, LanguagePrimitives.GenericEqualityComparer)
                        || curr_type.Equals(FootprintType.NONE, LanguagePrimitives.GenericEqualityComparer);
                    if (same_type)
                    {
                        // The triple's key and item join the current group, and its type is
                        // carried forward.
                        tupledArg = new Tuple<FootprintType, FSharpList<TItem>, FSharpList<Tuple<FSharpOption<TKey>, TItem>>>(
                            footprint_type,
                            result,
                            FSharpList<Tuple<FSharpOption<TKey>, TItem>>.Cons(new Tuple<FSharpOption<TKey>, TItem>(orient, item), curr_group));
                        orients = ListModule.Tail(orients);
                    }
                    else
                    {
                        // A type change judges the finished run, keeps its odd items in result and
                        // starts an empty group with the new type, leaving the head to be consumed
                        // in the next round.
                        tupledArg = new Tuple<FootprintType, FSharpList<TItem>, FSharpList<Tuple<FSharpOption<TKey>, TItem>>>(
                            footprint_type,
                            ((FSharpFunc<FSharpList<Tuple<FSharpOption<TKey>, TItem>>, FSharpList<TItem>>)sort_orients.Specialize<TKey>()).Invoke(curr_group),
                            FSharpList<Tuple<FSharpOption<TKey>, TItem>>.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Entry type function: specializing on key type, then item type, gives
        /// FootprintOrientSelector.
        /// </summary>
        internal sealed class FootprintOrientTypeFunc : FSharpTypeFunc
        {
            internal FootprintOrientTypeFunc()
            {
            }

            public override object Specialize<TKey>()
            {
                return new SpecializedFootprintOrientTypeFunc<TKey>(this);
            }

            internal static readonly FootprintOrientTypeFunc Instance = new FootprintOrientTypeFunc();
        }

        /// <summary>
        /// Fixes the item type and returns the selector.
        /// </summary>
        internal sealed class SpecializedFootprintOrientTypeFunc<TKey> : FSharpTypeFunc
        {
            public FootprintOrientTypeFunc Parent;

            internal SpecializedFootprintOrientTypeFunc(FootprintOrientTypeFunc parent)
            {
                Parent = parent;
            }

            public override object Specialize<TItem>()
            {
                return new FootprintOrientSelector<TKey, TItem>(Parent, this);
            }
        }

        /// <summary>
        /// Top-level function that wires the orientation pipeline together: from triples grouped by
        /// footprint type it returns the items that are not in the most common orientation key of
        /// their type.
        /// </summary>
        internal sealed class FootprintOrientSelector<TKey, TItem> : FSharpFunc<FSharpList<Tuple<FootprintType, FSharpOption<TKey>, TItem>>, FSharpList<TItem>>
        {
            public FootprintOrientTypeFunc Parent;
            public SpecializedFootprintOrientTypeFunc<TKey> ParentSpecialized;

            internal FootprintOrientSelector(FootprintOrientTypeFunc parent, SpecializedFootprintOrientTypeFunc<TKey> parentSpecialized)
            {
                Parent = parent;
                ParentSpecialized = parentSpecialized;
            }

            public override FSharpList<TItem> Invoke(FSharpList<Tuple<FootprintType, FSharpOption<TKey>, TItem>> orients)
            {
                // OrientKeyTypeFunc builds the run grouping and OrientFolderTypeFunc the leave-out
                // step; both are handed to the type grouper.
                FSharpTypeFunc fold_orients = OrientKeyTypeFunc.Instance;
                FSharpTypeFunc leave_not_uniformly_oriented = OrientFolderTypeFunc.Instance;
                FSharpTypeFunc group_by_type = new FootprintTypeGrouperTypeFunc(fold_orients, leave_not_uniformly_oriented);

                // Starting state: type NONE, which matches the first triple, an empty result and
                // an empty current group.
                Tuple<FootprintType, FSharpList<TItem>, FSharpList<Tuple<FSharpOption<TKey>, TItem>>> start =
                    new Tuple<FootprintType, FSharpList<TItem>, FSharpList<Tuple<FSharpOption<TKey>, TItem>>>(FootprintType.NONE, FSharpList<TItem>.Empty, FSharpList<Tuple<FSharpOption<TKey>, TItem>>.Empty);
                FSharpFunc<Tuple<FootprintType, FSharpList<TItem>, FSharpList<Tuple<FSharpOption<TKey>, TItem>>>, FSharpFunc<FSharpList<Tuple<FootprintType, FSharpOption<TKey>, TItem>>, FSharpList<TItem>>> grouper =
                    (FSharpFunc<Tuple<FootprintType, FSharpList<TItem>, FSharpList<Tuple<FSharpOption<TKey>, TItem>>>, FSharpFunc<FSharpList<Tuple<FootprintType, FSharpOption<TKey>, TItem>>, FSharpList<TItem>>>)((FSharpTypeFunc)group_by_type.Specialize<TItem>()).Specialize<TKey>();

                // For one type with keys 0, 0, 0 and 90 the result holds just the item with key
                // 90; a type whose items all share one key adds nothing.
                return FSharpFunc<Tuple<FootprintType, FSharpList<TItem>, FSharpList<Tuple<FSharpOption<TKey>, TItem>>>, FSharpList<Tuple<FootprintType, FSharpOption<TKey>, TItem>>>.InvokeFast(grouper, start, orients);
            }
        }

        /// <summary>
        /// Key selector returning the footprint type of a triple, suited as a sort key that brings
        /// triples of one type together.
        /// </summary>
        internal sealed class FootprintTypeSelector : FSharpFunc<Tuple<FootprintType, FSharpOption<double>, CFEngineFootprintPCB>, FootprintType>
        {
            internal FootprintTypeSelector()
            {
            }

            public override FootprintType Invoke(Tuple<FootprintType, FSharpOption<double>, CFEngineFootprintPCB> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly FootprintTypeSelector Instance = new FootprintTypeSelector();
        }

        /// <summary>
        /// Fold step sorting circles into (impossible_holes, paid_holes) by radius, with thresholds
        /// given as diameters. A radius under half of MinHoleImpossibleLT less DELTA is impossible;
        /// otherwise a radius under half of MinHoleForFreeGT plus DELTA is paid; larger holes go in
        /// neither list.
        /// </summary>
        internal sealed class HoleClassifier : OptimizedClosures.FSharpFunc<Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>, CFEngineCircle, Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>>
        {
            public CFDesignRuleCheck x;
            public double MinHoleImpossibleLT;
            public double MinHoleForFreeGT;

            internal HoleClassifier(CFDesignRuleCheck x, double MinHoleImpossibleLT, double MinHoleForFreeGT)
            {
                this.x = x;
                this.MinHoleImpossibleLT = MinHoleImpossibleLT;
                this.MinHoleForFreeGT = MinHoleForFreeGT;
            }

            public override Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>> Invoke(Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>> tupledArg, CFEngineCircle hole)
            {
                FSharpList<CFEngineObject> impossible_holes = tupledArg.Item1;
                FSharpList<CFEngineObject> paid_holes = tupledArg.Item2;
                // Halving turns the diameter threshold into a radius. With MinHoleImpossibleLT
                // 0.2, MinHoleForFreeGT 0.5 and DELTA 0.01, a radius of 0.09 is below 0.095 and is
                // impossible.
                if (hole.circle.Radius < (MinHoleImpossibleLT - x.DELTA) / 2d)
                    return new Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>(FSharpList<CFEngineObject>.Cons(hole, impossible_holes), paid_holes);
                // In the same example a radius of 0.2 is below 0.255 and is paid, while 0.3 is
                // neither; DELTA narrows the impossible class and widens the paid class.
                if (hole.circle.Radius < (MinHoleForFreeGT + x.DELTA) / 2d)
                    return new Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>(impossible_holes, FSharpList<CFEngineObject>.Cons(hole, paid_holes));
                // A hole in neither class is left out of both results.
                return new Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>(impossible_holes, paid_holes);
            }
        }

        /// <summary>
        /// Same classification as HoleClassifier for CFEngineHole objects, but compared directly on
        /// GetHoleDiam with no halving: with the same numbers, diameters 0.18, 0.4 and 0.6 are
        /// impossible, paid and neither.
        /// </summary>
        internal sealed class HoleClassifierWithDiameter : OptimizedClosures.FSharpFunc<Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>, CFEngineHole, Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>>
        {
            public CFDesignRuleCheck x;
            public double MinHoleImpossibleLT;
            public double MinHoleForFreeGT;

            internal HoleClassifierWithDiameter(CFDesignRuleCheck x, double MinHoleImpossibleLT, double MinHoleForFreeGT)
            {
                this.x = x;
                this.MinHoleImpossibleLT = MinHoleImpossibleLT;
                this.MinHoleForFreeGT = MinHoleForFreeGT;
            }

            public override Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>> Invoke(Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>> tupledArg, CFEngineHole hole)
            {
                FSharpList<CFEngineObject> impossible_holes = tupledArg.Item1;
                FSharpList<CFEngineObject> paid_holes = tupledArg.Item2;
                double diam = hole.GetHoleDiam;
                if (diam < MinHoleImpossibleLT - x.DELTA)
                    return new Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>(FSharpList<CFEngineObject>.Cons(hole, impossible_holes), paid_holes);
                if (diam < MinHoleForFreeGT + x.DELTA)
                    return new Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>(impossible_holes, FSharpList<CFEngineObject>.Cons(hole, paid_holes));
                return new Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>(impossible_holes, paid_holes);
            }
        }

        /// <summary>
        /// Reporter with the check id and message fixed at construction, so applying it to each
        /// object pair in turn gives one AddError per pair.
        /// </summary>
        internal sealed class DrcErrorClosure : FSharpFunc<ObjectPair, Unit>
        {
            public CFDesignRuleCheck RuleCheck;
            public int drc_check_id;
            public string message;

            internal DrcErrorClosure(CFDesignRuleCheck ruleCheck, int drc_check_id, string message)
            {
                RuleCheck = ruleCheck;
                this.drc_check_id = drc_check_id;
                this.message = message;
            }

            public override Unit Invoke(ObjectPair tupledArg)
            {
                RuleCheck.AddError(drc_check_id, message, tupledArg.Item1, tupledArg.Item2);
                return null;
            }
        }

        /// <summary>
        /// Predicate telling whether a pair equals (footprintA, footprintB) in either order, using
        /// F# generic equality.
        /// </summary>
        internal sealed class PairEqualityCheck<T> : FSharpFunc<Tuple<T, T>, bool>
        {
            public T footprintB;
            public T footprintA;

            internal PairEqualityCheck(T footprintB, T footprintA)
            {
                this.footprintB = footprintB;
                this.footprintA = footprintA;
            }

            public override bool Invoke(Tuple<T, T> tupledArg)
            {
                T first = tupledArg.Item1;
                T second = tupledArg.Item2;
                // Same order: first is A and second is B.
                if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<T>(first, footprintA)
                    && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<T>(second, footprintB))
                    return true;
                // Swapped order: first is B and second is A.
                if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<T>(first, footprintB))
                    return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<T>(second, footprintA);
                return false;
            }
        }

        /// <summary>
        /// Type function whose specialization on the element type produces PairDeduplicator.
        /// </summary>
        internal sealed class PairDeduplicatorTypeFunc : FSharpTypeFunc
        {
            internal PairDeduplicatorTypeFunc()
            {
            }

            public override object Specialize<T>()
            {
                return new PairDeduplicator<T>(this);
            }

            internal static readonly PairDeduplicatorTypeFunc Instance = new PairDeduplicatorTypeFunc();
        }

        /// <summary>
        /// Fold step that keeps one pair out of each set of pairs that match in either order: (A,
        /// B) is added only when neither (A, B) nor (B, A) is already in the result. Given (p, q),
        /// (q, p) and (p, r), the result is [(p, r), (p, q)].
        /// </summary>
        internal sealed class PairDeduplicator<T> : OptimizedClosures.FSharpFunc<FSharpList<Tuple<T, T>>, Tuple<T, T>, FSharpList<Tuple<T, T>>>
        {
            public PairDeduplicatorTypeFunc Parent;

            internal PairDeduplicator(PairDeduplicatorTypeFunc parent)
            {
                Parent = parent;
            }

            public override FSharpList<Tuple<T, T>> Invoke(FSharpList<Tuple<T, T>> result, Tuple<T, T> tupledArg)
            {
                T footprintA = tupledArg.Item1;
                T footprintB = tupledArg.Item2;
                // The predicate is built from this pair's A and B; Exists scans the result each
                // time, so deduplicating n pairs takes on the order of n squared comparisons.
                if (ListModule.Exists(new PairEqualityCheck<T>(footprintB, footprintA), result))
                    return result;
                return FSharpList<Tuple<T, T>>.Cons(new Tuple<T, T>(footprintA, footprintB), result);
            }
        }

        internal sealed partial class UndoubleFootprintPairsClosure : FSharpFunc<CFEngineObject, FSharpList<ObjectPair>>
        {
            public CFDesignRuleCheck x;
            public FSharpTypeFunc UndoubleFootprintPairs;

            internal UndoubleFootprintPairsClosure(CFDesignRuleCheck x, FSharpTypeFunc UndoubleFootprintPairs)
            {
                this.x = x;
                this.UndoubleFootprintPairs = UndoubleFootprintPairs;
            }
        }

        /// <summary>
        /// Same fixed-message reporter as DrcErrorClosure.
        /// </summary>
        internal sealed class DrcErrorClosure2 : FSharpFunc<ObjectPair, Unit>
        {
            public CFDesignRuleCheck RuleCheck;
            public int drc_check_id;
            public string message;

            internal DrcErrorClosure2(CFDesignRuleCheck ruleCheck, int drc_check_id, string message)
            {
                RuleCheck = ruleCheck;
                this.drc_check_id = drc_check_id;
                this.message = message;
            }

            public override Unit Invoke(ObjectPair tupledArg)
            {
                RuleCheck.AddError(drc_check_id, message, tupledArg.Item1, tupledArg.Item2);
                return null;
            }
        }

        /// <summary>
        /// Lazy sequence of the objects stored in the copper cells listed by text_obj.Cells: for
        /// each cell index it yields every object in x.m_CopperCells at that index, in cell order,
        /// and an object stored in several of those cells is yielded once for each. States: 0 not
        /// started, 1 between cells, 2 and 3 inside a cell's list (3 right after a yield), 4
        /// finished.
        /// </summary>
        internal sealed class CopperCellObjectSequence : GeneratedSequenceBase<CFEngineObject>
        {
            public CFDesignRuleCheck x;
            public CFEngineObject text_obj;
            public IEnumerator<int> cellEnumerator;
            public IEnumerator<CFEngineObject> objectEnumerator;
            public int State;
            public CFEngineObject current;

            public CopperCellObjectSequence(CFDesignRuleCheck x, CFEngineObject text_obj, IEnumerator<int> cellEnumerator, IEnumerator<CFEngineObject> objectEnumerator, int state, CFEngineObject current)
            {
                this.x = x;
                this.text_obj = text_obj;
                this.cellEnumerator = cellEnumerator;
                this.objectEnumerator = objectEnumerator;
                State = state;
                this.current = current;
            }

            public override int GenerateNext(ref IEnumerable<CFEngineObject> next)
            {
                while (true)
                {
                    switch (State)
                    {
                        case 0:
                            // Cells is read only at the first pull, so building the sequence does
                            // not touch text_obj.
                            cellEnumerator = ((IEnumerable<int>)text_obj.Cells).GetEnumerator();
                            State = 1;
                            break;
                        case 1:
                            if (!cellEnumerator.MoveNext())
                            {
                                State = 4;
                                cellEnumerator.Dispose();
                                cellEnumerator = null;
                                current = null;
                                return 0;
                            }
                            // The cell index comes straight from Cells and must be a valid index
                            // into m_CopperCells.
                            objectEnumerator = ((IEnumerable<CFEngineObject>)x.m_CopperCells[cellEnumerator.Current]).GetEnumerator();
                            State = 2;
                            break;
                        case 2:
                        case 3:
                            // An empty cell yields nothing and returns to State 1 for the next
                            // cell.
                            if (objectEnumerator.MoveNext())
                            {
                                State = 3;
                                current = objectEnumerator.Current;
                                return 1;
                            }
                            State = 1;
                            objectEnumerator.Dispose();
                            objectEnumerator = null;
                            break;
                        default:
                            current = null;
                            return 0;
                    }
                }
            }

            /// <summary>
            /// Disposes the open enumerators from inner to outer when iteration stops early; State
            /// is set before each Dispose so a throwing Dispose is not retried, and the last
            /// exception is rethrown once State reaches 4.
            /// </summary>
            public override void Close()
            {
                Exception error = null;
                while (State != 4)
                {
                    try
                    {
                        // States 2 and 3 have the per-cell enumerator open; it is released and
                        // State drops to 1.
                        if (State != 0 && State != 1)
                        {
                            State = 1;
                            if (objectEnumerator != null)
                                objectEnumerator.Dispose();
                        }
                        // In State 1 the cell enumerator is open; State 0 opened nothing and is
                        // just marked finished.
                        if (State == 1)
                        {
                            State = 4;
                            if (cellEnumerator != null)
                                cellEnumerator.Dispose();
                        }
                        State = 4;
                        current = null;
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                if (error != null)
                    throw error;
            }

            /// <summary>
            /// Close has work only after the first pull and before the end.
            /// </summary>
            public override bool CheckClose
            {
                get { return State != 0 && State != 4; }
            }

            public override CFEngineObject LastGenerated
            {
                get { return current; }
            }

            /// <summary>
            /// A new enumeration restarts from State 0 and reads Cells and m_CopperCells again.
            /// </summary>
            public override IEnumerator<CFEngineObject> GetFreshEnumerator()
            {
                return new CopperCellObjectSequence(x, text_obj, null, null, 0, null);
            }
        }

        internal sealed partial class FarAwayClosure : FSharpFunc<CFEngineObject, FSharpList<ObjectPair>>
        {
            public CFDesignRuleCheck x;

            internal FarAwayClosure(CFDesignRuleCheck x)
            {
                this.x = x;
            }
        }

        /// <summary>
        /// Same forwarding reporter as DrcErrorReporter.
        /// </summary>
        internal sealed class DrcErrorReporter2 : OptimizedClosures.FSharpFunc<int, string, ObjectPair, Unit>
        {
            public CFDesignRuleCheck RuleCheck;

            internal DrcErrorReporter2(CFDesignRuleCheck ruleCheck)
            {
                RuleCheck = ruleCheck;
            }

            public override Unit Invoke(int drc_check_id, string message, ObjectPair tupledArg)
            {
                RuleCheck.AddError(drc_check_id, message, tupledArg.Item1, tupledArg.Item2);
                return null;
            }
        }

        /// <summary>
        /// Same footprint-to-object pair adapter as FootprintPairObjectClosure.
        /// </summary>
        internal sealed class FootprintPairObjectClosure3 : FSharpFunc<FootprintPair, Unit>
        {
            public FSharpFunc<ObjectPair, Unit> Inner;

            internal FootprintPairObjectClosure3(FSharpFunc<ObjectPair, Unit> inner)
            {
                Inner = inner;
            }

            public override Unit Invoke(FootprintPair tupledArg)
            {
                return Inner.Invoke(new ObjectPair(tupledArg.Item1, tupledArg.Item2));
            }
        }

        /// <summary>
        /// Same middle link as FootprintPairCurriedClosure, ending in FootprintPairObjectClosure3.
        /// </summary>
        internal sealed class FootprintPairCurriedClosure5 : FSharpFunc<string, FSharpFunc<FootprintPair, Unit>>
        {
            public FSharpFunc<string, FSharpFunc<ObjectPair, Unit>> Inner;

            internal FootprintPairCurriedClosure5(FSharpFunc<string, FSharpFunc<ObjectPair, Unit>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<FootprintPair, Unit> Invoke(string message)
            {
                return new FootprintPairObjectClosure3(Inner.Invoke(message));
            }
        }

        /// <summary>
        /// Same outer link as FootprintPairCurriedClosure2, ending in FootprintPairCurriedClosure5.
        /// </summary>
        internal sealed class FootprintPairCurriedClosure6 : FSharpFunc<int, FSharpFunc<string, FSharpFunc<FootprintPair, Unit>>>
        {
            public FSharpFunc<int, FSharpFunc<string, FSharpFunc<ObjectPair, Unit>>> Inner;

            internal FootprintPairCurriedClosure6(FSharpFunc<int, FSharpFunc<string, FSharpFunc<ObjectPair, Unit>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<FootprintPair, Unit>> Invoke(int drc_check_id)
            {
                return new FootprintPairCurriedClosure5(Inner.Invoke(drc_check_id));
            }
        }

        /// <summary>
        /// Predicate that keeps traces longer than 0.01 inch, every circle and every arc, and
        /// rejects all other objects.
        /// </summary>
        internal sealed class TraceMinLengthCheck : FSharpFunc<CFEngineObject, bool>
        {
            internal TraceMinLengthCheck()
            {
            }

            public override bool Invoke(CFEngineObject obj)
            {
                // 0.01 inch converted to native units; a trace of exactly this length is rejected,
                // since the test is strict.
                double min_length = inch.to_native(0.01);
                if (obj.IsTrace)
                {
                    CFEngineTrace trace = (CFEngineTrace)obj;
                    return trace.line.length > min_length;
                }
                // Circles and arcs pass without any size check.
                if (obj.IsCircle)
                    return true;
                return obj.IsArc;
            }

            internal static readonly TraceMinLengthCheck Instance = new TraceMinLengthCheck();
        }

        /// <summary>
        /// Counts one layer into a (silk, attribute) tally: a silk layer adds to the first count,
        /// an attribute layer to the second, and any other layer returns skip. Silk is tested
        /// first, so a layer that is both counts as silk only.
        /// </summary>
        internal sealed class LayerCounter : FSharpFunc<CFEngineLayer, Tuple<int, int>>
        {
            public int silk_count;
            public int attr_count;
            public Tuple<int, int> skip;

            internal LayerCounter(int silk_count, int attr_count, Tuple<int, int> skip)
            {
                this.silk_count = silk_count;
                this.attr_count = attr_count;
                this.skip = skip;
            }

            public override Tuple<int, int> Invoke(CFEngineLayer layer)
            {
                if (layer.IsSilk)
                    return new Tuple<int, int>(silk_count + 1, attr_count);
                if (layer.IsAttribute)
                    return new Tuple<int, int>(silk_count, attr_count + 1);
                // skip is the unchanged tally that SilkBoxLineCounter passes in.
                return skip;
            }
        }

        /// <summary>
        /// Fold step counting objects that pass IsSilkBoxLine, split by the kind of their layer
        /// into (silk count, attribute count). Objects that fail the predicate, have no layer or
        /// sit on another kind of layer leave the tally as it is; from (2, 1), a passing line on a
        /// silk layer gives (3, 1).
        /// </summary>
        internal sealed class SilkBoxLineCounter : OptimizedClosures.FSharpFunc<Tuple<int, int>, CFEngineObject, Tuple<int, int>>
        {
            public FSharpFunc<CFEngineObject, bool> IsSilkBoxLine;

            internal SilkBoxLineCounter(FSharpFunc<CFEngineObject, bool> IsSilkBoxLine)
            {
                this.IsSilkBoxLine = IsSilkBoxLine;
            }

            public override Tuple<int, int> Invoke(Tuple<int, int> tupledArg, CFEngineObject obj)
            {
                int silk_count = tupledArg.Item1;
                int attr_count = tupledArg.Item2;
                Tuple<int, int> unchanged = new Tuple<int, int>(silk_count, attr_count);
                // A new LayerCounter is built on every call from this call's counts.
                FSharpFunc<CFEngineLayer, Tuple<int, int>> count_layer = new LayerCounter(silk_count, attr_count, unchanged);
                if (IsSilkBoxLine.Invoke(obj))
                {
                    FSharpOption<CFEngineLayer> layer_opt = obj.GetLayer;
                    // A missing layer (None, represented as null) leaves the counts unchanged.
                    if (layer_opt == null)
                        return unchanged;
                    return count_layer.Invoke(layer_opt.Value);
                }
                return unchanged;
            }
        }

        /// <summary>
        /// Same fixed-message reporter as DrcErrorClosure.
        /// </summary>
        internal sealed class DrcErrorClosure3 : FSharpFunc<ObjectPair, Unit>
        {
            public CFDesignRuleCheck RuleCheck;
            public int drc_check_id;
            public string message;

            internal DrcErrorClosure3(CFDesignRuleCheck ruleCheck, int drc_check_id, string message)
            {
                RuleCheck = ruleCheck;
                this.drc_check_id = drc_check_id;
                this.message = message;
            }

            public override Unit Invoke(ObjectPair tupledArg)
            {
                RuleCheck.AddError(drc_check_id, message, tupledArg.Item1, tupledArg.Item2);
                return null;
            }
        }

        /// <summary>
        /// Predicate true for traces at least MIN_SILK_LINE_WIDTH wide; every non-trace object
        /// gives false.
        /// </summary>
        internal sealed class SilkLineWidthCheck : FSharpFunc<CFEngineObject, bool>
        {
            public CFDesignRuleCheck x;

            internal SilkLineWidthCheck(CFDesignRuleCheck x)
            {
                this.x = x;
            }

            public override bool Invoke(CFEngineObject obj)
            {
                if (obj.IsTrace)
                {
                    CFEngineTrace trace = (CFEngineTrace)obj;
                    // Inclusive test: a trace exactly at the minimum width passes.
                    return trace.line.width >= x.MIN_SILK_LINE_WIDTH;
                }
                return false;
            }
        }

        /// <summary>
        /// Same cell walk as CopperCellObjectSequence, driven by silk_obj.Cells and reading
        /// x.m_PadCells, so it yields the objects stored in the listed pad cells, once per cell
        /// that holds them. States and Close behave the same way.
        /// </summary>
        internal sealed class PadCellObjectSequence : GeneratedSequenceBase<CFEngineObject>
        {
            public CFDesignRuleCheck x;
            public CFEngineObject silk_obj;
            public IEnumerator<int> cellEnumerator;
            public IEnumerator<CFEngineObject> objectEnumerator;
            public int State;
            public CFEngineObject current;

            public PadCellObjectSequence(CFDesignRuleCheck x, CFEngineObject silk_obj, IEnumerator<int> cellEnumerator, IEnumerator<CFEngineObject> objectEnumerator, int state, CFEngineObject current)
            {
                this.x = x;
                this.silk_obj = silk_obj;
                this.cellEnumerator = cellEnumerator;
                this.objectEnumerator = objectEnumerator;
                State = state;
                this.current = current;
            }

            public override int GenerateNext(ref IEnumerable<CFEngineObject> next)
            {
                while (true)
                {
                    switch (State)
                    {
                        case 0:
                            // Cells is read only at the first pull, so building the sequence does
                            // not touch silk_obj.
                            cellEnumerator = ((IEnumerable<int>)silk_obj.Cells).GetEnumerator();
                            State = 1;
                            break;
                        case 1:
                            if (!cellEnumerator.MoveNext())
                            {
                                State = 4;
                                cellEnumerator.Dispose();
                                cellEnumerator = null;
                                current = null;
                                return 0;
                            }
                            // Each cell index from silk_obj.Cells must be valid for m_PadCells.
                            objectEnumerator = ((IEnumerable<CFEngineObject>)x.m_PadCells[cellEnumerator.Current]).GetEnumerator();
                            State = 2;
                            break;
                        case 2:
                        case 3:
                            if (objectEnumerator.MoveNext())
                            {
                                State = 3;
                                current = objectEnumerator.Current;
                                return 1;
                            }
                            State = 1;
                            objectEnumerator.Dispose();
                            objectEnumerator = null;
                            break;
                        default:
                            current = null;
                            return 0;
                    }
                }
            }

            public override void Close()
            {
                Exception error = null;
                while (State != 4)
                {
                    try
                    {
                        if (State != 0 && State != 1)
                        {
                            State = 1;
                            if (objectEnumerator != null)
                                objectEnumerator.Dispose();
                        }
                        if (State == 1)
                        {
                            State = 4;
                            if (cellEnumerator != null)
                                cellEnumerator.Dispose();
                        }
                        State = 4;
                        current = null;
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                if (error != null)
                    throw error;
            }

            public override bool CheckClose
            {
                get { return State != 0 && State != 4; }
            }

            public override CFEngineObject LastGenerated
            {
                get { return current; }
            }

            public override IEnumerator<CFEngineObject> GetFreshEnumerator()
            {
                return new PadCellObjectSequence(x, silk_obj, null, null, 0, null);
            }
        }

        internal sealed partial class FarAwayClosure2 : FSharpFunc<CFEngineObject, FSharpList<ObjectPair>>
        {
            public CFDesignRuleCheck x;

            internal FarAwayClosure2(CFDesignRuleCheck x)
            {
                this.x = x;
            }
        }

        /// <summary>
        /// Fold step that returns the running rectangle widened by each object's temporary bound
        /// rectangle through UnionWith.
        /// </summary>
        internal sealed class UnionWithTempBoundRectClosure : OptimizedClosures.FSharpFunc<FRECTD, CFEngineObject, FRECTD>
        {
            internal UnionWithTempBoundRectClosure()
            {
            }

            public override FRECTD Invoke(FRECTD rect, CFEngineObject obj)
            {
                return rect.UnionWith(obj.GetTempBoundRect);
            }

            internal static readonly UnionWithTempBoundRectClosure Instance = new UnionWithTempBoundRectClosure();
        }

        /// <summary>
        /// Same step as UnionWithTempBoundRectClosure.
        /// </summary>
        internal sealed class UnionWithTempBoundRectClosure2 : OptimizedClosures.FSharpFunc<FRECTD, CFEngineObject, FRECTD>
        {
            internal UnionWithTempBoundRectClosure2()
            {
            }

            public override FRECTD Invoke(FRECTD rect, CFEngineObject obj)
            {
                return rect.UnionWith(obj.GetTempBoundRect);
            }

            internal static readonly UnionWithTempBoundRectClosure2 Instance = new UnionWithTempBoundRectClosure2();
        }

        /// <summary>
        /// Passes the second int through to an int -&gt; unit function; together with
        /// IntCurriedClosure2 it lets CellIndexer call the two-argument failure formatter with two
        /// ints.
        /// </summary>
        internal sealed class IntCurriedClosure : FSharpFunc<int, Unit>
        {
            public FSharpFunc<int, Unit> Inner;

            internal IntCurriedClosure(FSharpFunc<int, Unit> inner)
            {
                Inner = inner;
            }

            public override Unit Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the first int and wraps the remaining one-argument function in
        /// IntCurriedClosure.
        /// </summary>
        internal sealed class IntCurriedClosure2 : FSharpFunc<int, FSharpFunc<int, Unit>>
        {
            public FSharpFunc<int, FSharpFunc<int, Unit>> Inner;

            internal IntCurriedClosure2(FSharpFunc<int, FSharpFunc<int, Unit>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, Unit> Invoke(int value)
            {
                return new IntCurriedClosure(Inner.Invoke(value));
            }
        }

        /// <summary>
        /// Same pass-through as IntCurriedClosure, used for the y-index message.
        /// </summary>
        internal sealed class IntCurriedClosure3 : FSharpFunc<int, Unit>
        {
            public FSharpFunc<int, Unit> Inner;

            internal IntCurriedClosure3(FSharpFunc<int, Unit> inner)
            {
                Inner = inner;
            }

            public override Unit Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Same as IntCurriedClosure2, but wrapping in IntCurriedClosure3.
        /// </summary>
        internal sealed class IntCurriedClosure4 : FSharpFunc<int, FSharpFunc<int, Unit>>
        {
            public FSharpFunc<int, FSharpFunc<int, Unit>> Inner;

            internal IntCurriedClosure4(FSharpFunc<int, FSharpFunc<int, Unit>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, Unit> Invoke(int value)
            {
                return new IntCurriedClosure3(Inner.Invoke(value));
            }
        }

        /// <summary>
        /// Maps a point to the index of its cell in a grid of num_x by num_y cells, each CellSizeX
        /// by CellSizeY, laid over all_bound_rect from its left and top edges. Indexes run row by
        /// row as index_x + index_y * num_x.
        /// </summary>
        internal sealed class CellIndexer : FSharpFunc<Tuple<double, double>, int>
        {
            public int num_y;
            public int num_x;
            public FRECTD all_bound_rect;
            public double CellSizeX;
            public double CellSizeY;

            internal CellIndexer(int num_y, int num_x, FRECTD all_bound_rect, double CellSizeX, double CellSizeY)
            {
                this.num_y = num_y;
                this.num_x = num_x;
                this.all_bound_rect = all_bound_rect;
                this.CellSizeX = CellSizeX;
                this.CellSizeY = CellSizeY;
            }

            public override int Invoke(Tuple<double, double> tupledArg)
            {
                // Offsets from the left and top edges; a point left of or above the rectangle
                // gives a negative offset.
                double dx = tupledArg.Item1 - all_bound_rect.left;
                double dy = tupledArg.Item2 - all_bound_rect.top;

                // Floor rather than truncation, so a small negative offset gives -1 and not 0.
                // With left and top 0, cell size 10 and num_x 5, the point (37, 12) lands in
                // column 3, row 1.
                int index_x = (int)Math.Floor(dx / CellSizeX);
                int index_y = (int)Math.Floor(dy / CellSizeY);
                // Points on or past the right or bottom edge are pulled into the last column or
                // row: with num_x 5 and num_y 4, (60, 45) gives column 6 and row 4, clamped to 4
                // and 3.
                if (index_x > num_x - 1)
                    index_x = num_x - 1;
                if (index_y > num_y - 1)
                    index_y = num_y - 1;

                // A point left of the rectangle keeps its negative column after the clamp and ends
                // in a failure here.
                if (index_x > num_x || index_x < 0)
                {
                    // PrintFormatToStringThenFail is the function behind failwithf: supplying both
                    // ints formats the message, such as "index_x (-1) is out of range (5)", and
                    // raises an exception carrying it, so no index is returned.
                    FSharpFunc<int, FSharpFunc<int, Unit>> fail = ExtraTopLevelOperators.PrintFormatToStringThenFail<FSharpFunc<int, FSharpFunc<int, Unit>>, Unit>(
                        new PrintfFormat<FSharpFunc<int, FSharpFunc<int, Unit>>, Unit, string, Unit, Tuple<int, int>>("index_x (%d) is out of range (%d)"));
                    FSharpFunc<int, int>.InvokeFast(new IntCurriedClosure2(fail), index_x, num_x);
                }
                if (index_y > num_y || index_y < 0)
                {
                    FSharpFunc<int, FSharpFunc<int, Unit>> fail = ExtraTopLevelOperators.PrintFormatToStringThenFail<FSharpFunc<int, FSharpFunc<int, Unit>>, Unit>(
                        new PrintfFormat<FSharpFunc<int, FSharpFunc<int, Unit>>, Unit, string, Unit, Tuple<int, int>>("index_y (%d) is out of range (%d)"));
                    FSharpFunc<int, int>.InvokeFast(new IntCurriedClosure4(fail), index_y, num_y);
                }
                // Row-major index: the examples give 3 + 1 * 5 = 8 and 4 + 3 * 5 = 19, the last
                // cell of the grid.
                return index_x + index_y * num_x;
            }
        }

        /// <summary>
        /// Lists the cell indexes a rectangle covers, row by row: it takes the first and last index
        /// of the top row and moves down one row (num_x cells) per recursion until the row start
        /// passes right_bottom. num_x must be positive for the recursion to end.
        /// </summary>
        internal sealed class CellRangeLister : FSharpFunc<Tuple<int, int>, FSharpList<int>>
        {
            public int num_x;
            public int right_bottom;

            internal CellRangeLister(int num_x, int right_bottom)
            {
                this.num_x = num_x;
                this.right_bottom = right_bottom;
            }

            public override FSharpList<int> Invoke(Tuple<int, int> tupledArg)
            {
                int first = tupledArg.Item1;
                int last = tupledArg.Item2;
                // A row starting after the bottom-right cell lies below the rectangle and ends the
                // list.
                if (first > right_bottom)
                    return FSharpList<int>.Empty;

                FSharpList<int> row = FSharpList<int>.Empty;
                // Counting down from last and consing gives the row in ascending order, so first 6
                // and last 8 give [6, 7, 8]; last below first gives an empty row.
                for (long index = last; index >= first; index--)
                    row = FSharpList<int>.Cons((int)index, row);
                // With num_x 5 and right_bottom 18, rows start at 6, 11 and 16, giving [6, 7, 8,
                // 11, 12, 13, 16, 17, 18]; the call depth equals the number of rows.
                return ListModule.Append(row, Invoke(new Tuple<int, int>(first + num_x, last + num_x)));
            }
        }

        /// <summary>
        /// Turns a rectangle into the list of grid cells it covers, using GetCellIndex for three of
        /// its corners and CellRangeLister for the rows between them.
        /// </summary>
        internal sealed class RectCellLister : FSharpFunc<FRECTD, FSharpList<int>>
        {
            public int num_x;
            public FSharpFunc<Tuple<double, double>, int> GetCellIndex;

            internal RectCellLister(int num_x, FSharpFunc<Tuple<double, double>, int> GetCellIndex)
            {
                this.num_x = num_x;
                this.GetCellIndex = GetCellIndex;
            }

            public override FSharpList<int> Invoke(FRECTD rect)
            {
                // Top-left and top-right fix the span of the first row, and bottom-right fixes
                // where the rows stop. Corners go through CellIndexer, so a rectangle starting
                // left of or above the grid raises a failure.
                int left_top = GetCellIndex.Invoke(new Tuple<double, double>(rect.left, rect.top));
                int right_top = GetCellIndex.Invoke(new Tuple<double, double>(rect.right, rect.top));
                int right_bottom = GetCellIndex.Invoke(new Tuple<double, double>(rect.right, rect.bottom));
                FSharpFunc<Tuple<int, int>, FSharpList<int>> list_cells = new CellRangeLister(num_x, right_bottom);
                // The bottom-left corner is not needed, since every row spans the same columns as
                // the top row.
                return list_cells.Invoke(new Tuple<int, int>(left_top, right_top));
            }
        }
    }
}
