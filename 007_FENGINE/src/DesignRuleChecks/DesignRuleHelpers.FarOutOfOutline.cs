/*
 * Folding steps that find board-layer segments lying far from the rest of the outline, plus
 * helpers for rectangles, membership and distances. SmallCircleFilter splits objects into board
 * segments (each a tuple of object, start and end point) and non-board objects.
 * AverageSegmentDistance, with SegmentDistanceSum, gives each segment the mean of its minimal
 * endpoint distances to every other segment; that distance comes from SegmentPairDistance, reached
 * through the NestedSpecializer type-function chain and reduced with MinDistance. NegateDistance
 * gives a key that puts larger averages first, and RemoteSegmentFold splits segments by how their
 * average compares with the smallest average. UnionRectangle, ContainsObject and BoundRectDistance
 * are standalone fold steps over objects or points.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Linq;
using FENGINE;
using FGLOBAL;

namespace DesignRuleChecks
{
    static partial class DesignRuleHelpers
    {
        internal sealed partial class SmallCircleFilter : OptimizedClosures.FSharpFunc<
                          Tuple<FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>>, FSharpList<CFEngineObject>>,
                          CFEngineObject,
                          Tuple<FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>>, FSharpList<CFEngineObject>>>
        {
            /// <summary>
            /// Fold step whose state is (segments, objects); both lists grow by prepending, so they
            /// come out in reverse input order. Board traces add one segment, and board circles add
            /// four bounding-square edges or one diagonal. Non-board objects go to the object list.
            /// Objects with no layer, and board objects that are neither trace nor circle, leave
            /// the state as it was.
            /// </summary>
            override
            public Tuple<FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>>, FSharpList<CFEngineObject>> Invoke(
                    Tuple<FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>>, FSharpList<CFEngineObject>> state,
                    CFEngineObject obj)
            {
                FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>> segments = state.Item1;
                FSharpList<CFEngineObject> objects = state.Item2;

                // Returned whenever the object adds nothing; it holds the same two lists.
                var unchanged = new Tuple<FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>>, FSharpList<CFEngineObject>>(segments, objects);

                FSharpOption<CFEngineLayer> layer_opt = obj.GetLayer;
                // An F# None option is null, so objects without a layer are skipped before any
                // other work.
                if (layer_opt == null) return unchanged;

                var layer = layer_opt.Value;

                // The bound rectangle is computed for every object that has a layer, whether it
                // later becomes a segment, joins the object list or is ignored.
                obj.CalcBoundRect();

                if(layer.IsBoard) {
                    if(obj.IsTrace) {
                        var trace = (CFEngineTrace) obj;
                        // A trace becomes one segment from its line's position to its endd point.
                        return new Tuple<FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>>, FSharpList<CFEngineObject>>(
                                    FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>>.Cons(
                                        new Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>(obj, trace.line.position, trace.line.endd),
                                        segments),
                                    objects);
                    }

                    if(obj.IsCircle) {
                        var circle = (CFEngineCircle) obj;
                        var R = circle.circle.Radius;
                        var pos = circle.circle.position;
                        var pos_y = pos.Item2;
                        var pos_x = pos.Item1;
                        // Corners of the circle's bounding square: Item1 (min x, min y), Item2
                        // (min x, max y), Item3 (max x, min y), Item4 (max x, max y).
                        var corners = new Tuple<Tuple<double, double>, Tuple<double, double>, Tuple<double, double>, Tuple<double, double>>(
                                    new Tuple<double, double>(pos_x - R, pos_y - R),
                                    new Tuple<double, double>(pos_x - R, pos_y + R),
                                    new Tuple<double, double>(pos_x + R, pos_y - R),
                                    new Tuple<double, double>(pos_x + R, pos_y + R));
                        var pt3 = corners.Item3;
                        var pt4 = corners.Item4;
                        var pt1 = corners.Item1;
                        var pt2 = corners.Item2;

                        // The test is strict, so a radius equal to SMALL_CIRCLE_LIMIT takes the
                        // single-diagonal branch.
                        if(R > SMALL_CIRCLE_LIMIT) {
                            // Four edges of the square, for example centre (10,10) and R 2:
                            // pt1-pt2 is x=8, pt2-pt4 is y=12, pt3-pt4 is x=12 and pt1-pt3 is y=8.
                            // All four carry the same circle object.
                            return new Tuple<FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>>, FSharpList<CFEngineObject>>(
                                        FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>>.Cons(
                                            new Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>(obj, pt1, pt2),
                                            FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>>.Cons(
                                                new Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>(obj, pt2, pt4),
                                                FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>>.Cons(
                                                    new Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>(obj, pt3, pt4),
                                                    FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>>.Cons(
                                                        new Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>(obj, pt1, pt3),
                                                        segments)))),
                                        objects);
                        } else {
                            // A small circle counts as one segment along the diagonal, e.g. (8,8)
                            // to (12,12) for centre (10,10) and R 2.
                            return new Tuple<FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>>, FSharpList<CFEngineObject>>(
                                        FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>>.Cons(
                                            new Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>(obj, pt1, pt4),
                                            segments),
                                        objects);
                        }
                    } else {
                        // Board objects other than traces and circles add no segment.
                        return unchanged;
                    }
                } else {
                    // Every object that has a layer but is not on the board layer is kept,
                    // unchanged, in the second list.
                    return new Tuple<FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>>, FSharpList<CFEngineObject>>(
                                segments,
                                FSharpList<CFEngineObject>.Cons(obj, objects));
                }
            }
        }

        /// <summary>
        /// Binary minimum used as a fold step, with one shared Instance. If dist is NaN the
        /// comparison is false, so the running minimum is kept.
        /// </summary>
        [Serializable]
        internal sealed class MinDistance : OptimizedClosures.FSharpFunc<double, double, double>
        {
            [DebuggerNonUserCode]
            internal MinDistance()
            {
            }

            /// <summary>
            /// Returns the smaller of the two values, e.g. (7, 5) gives 5 and (5, 7) gives 5.
            /// </summary>
            public override double Invoke(double min_dist, double dist)
            {
                if (dist < min_dist)
                {
                    return dist;
                }
                return min_dist;
            }
            internal static readonly MinDistance Instance = new DesignRuleHelpers.MinDistance();
        }
        /// <summary>
        /// Type function that starts a two-stage chain: Specialize&lt;TFirst&gt; gives a
        /// SegmentSpecializer, and its Specialize&lt;TSecond&gt; gives
        /// SegmentPairDistance&lt;TFirst, TSecond&gt;. SegmentDistanceSum applies both stages with
        /// CFEngineObject.
        /// </summary>
        [Serializable]
        internal sealed class NestedSpecializer : FSharpTypeFunc
        {
            [DebuggerNonUserCode]
            internal NestedSpecializer()
            {
            }
            [DebuggerNonUserCode]
            public override object Specialize<TFirst>()
            {
                return new DesignRuleHelpers.SegmentSpecializer<TFirst>(this);
            }

            internal static readonly NestedSpecializer Instance = new DesignRuleHelpers.NestedSpecializer();
        }
        /// <summary>
        /// Second stage of the chain; it keeps the generator so it can pass it on to the distance
        /// closure it creates.
        /// </summary>
        [Serializable]
        internal sealed class SegmentSpecializer<TFirst> : FSharpTypeFunc
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public NestedSpecializer Generator;
            [DebuggerNonUserCode]
            internal SegmentSpecializer(NestedSpecializer generator)
            {
                this.Generator = generator;
            }
            [DebuggerNonUserCode]
            public override object Specialize<TSecond>()
            {
                return new DesignRuleHelpers.SegmentPairDistance<TFirst, TSecond>(this.Generator, this);
            }
        }
        /// <summary>
        /// Segment-to-segment distance, taken as the smallest of the four endpoint-to-endpoint
        /// distances, so it does not measure distances from points inside either segment. Item1 of
        /// each tuple is never read, which leaves the payload types free. The two specializer
        /// fields are stored but not used by Invoke.
        /// </summary>
        [Serializable]
        internal sealed class SegmentPairDistance<TFirst, TSecond> : OptimizedClosures.FSharpFunc<Tuple<TFirst, Tuple<double, double>, Tuple<double, double>>, Tuple<TSecond, Tuple<double, double>, Tuple<double, double>>, double>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public NestedSpecializer OuterSpecializer;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public SegmentSpecializer<TFirst> InnerSpecializer;
            [DebuggerNonUserCode]
            internal SegmentPairDistance(NestedSpecializer outerSpecializer, SegmentSpecializer<TFirst> innerSpecializer)
            {
                this.OuterSpecializer = outerSpecializer;
                this.InnerSpecializer = innerSpecializer;
            }
            public override double Invoke(Tuple<TFirst, Tuple<double, double>, Tuple<double, double>> segA, Tuple<TSecond, Tuple<double, double>, Tuple<double, double>> segB)
            {
                var startA = segA.Item2;
                var endA = segA.Item3;
                var startB = segB.Item2;
                var endB = segB.Item3;
                // The list holds start-start, start-end, end-start and end-end distances in that
                // order.
                var distances = FSharpList<double>.Cons(GEOMCALC.GetDistanceBetweenPoints(startA, startB), FSharpList<double>.Cons(GEOMCALC.GetDistanceBetweenPoints(startA, endB), FSharpList<double>.Cons(GEOMCALC.GetDistanceBetweenPoints(endA, startB), FSharpList<double>.Cons(GEOMCALC.GetDistanceBetweenPoints(endA, endB), FSharpList<double>.Empty))));
                // The fold is seeded with the head and then visits the head again, which is
                // harmless for a minimum. For example, distances [7, 20, 5, 10] fold from 7 to 5.
                return ListModule.Fold<double, double>(DesignRuleHelpers.MinDistance.Instance, distances.Head, distances);
            }
        }
        /// <summary>
        /// Fold step that adds up the pair distances from one fixed segment to each segment of a
        /// list. It skips any entry that equals the fixed segment.
        /// </summary>
        [Serializable]
        internal sealed class SegmentDistanceSum : OptimizedClosures.FSharpFunc<double, Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, double>
        {
            public FSharpTypeFunc GetMinDist;
            public Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>> segment;

            [DebuggerNonUserCode]
            internal SegmentDistanceSum(FSharpTypeFunc GetMinDist, Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>> segment)
            {
                this.GetMinDist = GetMinDist;
                this.segment = segment;
            }
            public override double Invoke(double result, Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>> curr_segment)
            {
                // A segment counts as itself when the objects are equal under F# generic equality
                // and all four coordinates match exactly. Any exact duplicate in the list is
                // skipped as well, and so adds nothing.
                bool same_segment =
                    LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<CFEngineObject>(LanguagePrimitives.GenericEqualityComparer, curr_segment.Item1, segment.Item1)
                    && curr_segment.Item2.Item1 == segment.Item2.Item1
                    && curr_segment.Item2.Item2 == segment.Item2.Item2
                    && curr_segment.Item3.Item1 == segment.Item3.Item1
                    && curr_segment.Item3.Item2 == segment.Item3.Item2;
                if (same_segment)
                {
                    return result;
                }
                // The type function is specialized twice, each time with CFEngineObject, to get
                // the curried pair-distance closure. This happens again on every call.
                var pair_distance = (FSharpFunc<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, FSharpFunc<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, double>>)((FSharpTypeFunc)GetMinDist.Specialize<CFEngineObject>()).Specialize<CFEngineObject>();
                // InvokeFast applies both arguments at once, and the result is added to the
                // running total.
                return result + FSharpFunc<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>>.InvokeFast<double>(pair_distance, segment, curr_segment);
            }
        }
        /// <summary>
        /// Fold step over segments that prepends (segment, average distance to the others) onto the
        /// result, so the output is in reverse order. board_segments is the full list each average
        /// is taken over, and segments_count is the divisor source.
        /// </summary>
        [Serializable]
        internal sealed class AverageSegmentDistance : OptimizedClosures.FSharpFunc<FSharpList<Tuple<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, double>>, Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, FSharpList<Tuple<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, double>>>
        {
            public FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>> board_segments;
            public int segments_count;
            public FSharpTypeFunc GetMinDist;


            [DebuggerNonUserCode]
            internal AverageSegmentDistance(FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>> board_segments, int segments_count, FSharpTypeFunc GetMinDist)
            {
                this.board_segments = board_segments;
                this.segments_count = segments_count;
                this.GetMinDist = GetMinDist;
            }

            public override FSharpList<Tuple<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, double>> Invoke(FSharpList<Tuple<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, double>> result, Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>> segment)
            {
                FSharpFunc<double, FSharpFunc<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, double>> sum_distances =
                    new DesignRuleHelpers.SegmentDistanceSum(GetMinDist, segment);
                double total_dist = ListModule.Fold<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, double>(sum_distances, 0.0, board_segments);
                // The divisor is count minus one because the segment itself adds nothing to the
                // sum. For example, 4 segments with a total of 30 give 10. With segments_count 1
                // and only the segment itself in the list, this is 0.0/0, which is NaN.
                double segment_avg_dist = total_dist / (segments_count - 1);
                return FSharpList<Tuple<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, double>>.Cons(new Tuple<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, double>(segment, segment_avg_dist), result);
            }
        }
        /// <summary>
        /// Key function that returns the negated average distance, so an ascending order by this
        /// key puts the largest averages first.
        /// </summary>
        [Serializable]
        internal sealed class NegateDistance : FSharpFunc<Tuple<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, double>, double>
        {
            [DebuggerNonUserCode]
            internal NegateDistance()
            {
            }

            /// <summary>
            /// For example, an average of 12.5 gives a key of -12.5.
            /// </summary>
            public override double Invoke(Tuple<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, double> segment_with_dist)
            {
                double avg_dist = segment_with_dist.Item2;
                return -avg_dist;
            }

            internal static readonly NegateDistance Instance = new NegateDistance();
        }
        /// <summary>
        /// First of three type-function stages; each stage copies the factor and the minimum
        /// average, and holds its ancestors. The last stage, Specialize&lt;TThird&gt; on
        /// RemoteFilterInner, creates RemoteSegmentFold.
        /// </summary>
        [Serializable]
        internal sealed class RemoteFilterFactory : FSharpTypeFunc
        {
            public double AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR;
            public double min_avg_dist;

            [DebuggerNonUserCode]
            internal RemoteFilterFactory(double AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR, double min_avg_dist)
            {
                this.AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR = AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR;
                this.min_avg_dist = min_avg_dist;
            }

            [DebuggerNonUserCode]
            public override object Specialize<TFirst>()
            {
                return new DesignRuleHelpers.RemoteFilterSpecializer<TFirst>(AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR, min_avg_dist, this);
            }
        }
        /// <summary>
        /// Middle stage that fixes TSecond and passes the two values on, together with the factory
        /// and itself.
        /// </summary>
        [Serializable]
        internal sealed class RemoteFilterSpecializer<TFirst> : FSharpTypeFunc
        {
            public double AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR;
            public double min_avg_dist;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public DesignRuleHelpers.RemoteFilterFactory Factory;
            [DebuggerNonUserCode]
            internal RemoteFilterSpecializer(double AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR, double min_avg_dist, DesignRuleHelpers.RemoteFilterFactory factory)
            {
                this.AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR = AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR;
                this.min_avg_dist = min_avg_dist;
                Factory = factory;
            }
            [DebuggerNonUserCode]
            public override object Specialize<TSecond>()
            {
                return new DesignRuleHelpers.RemoteFilterInner<TFirst, TSecond>(AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR, min_avg_dist, Factory, this);
            }
        }
        /// <summary>
        /// Last stage; it fixes TThird and builds the fold closure with all ancestors attached.
        /// </summary>
        [Serializable]
        internal sealed class RemoteFilterInner<TFirst, TSecond> : FSharpTypeFunc
        {
            public double AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR;
            public double min_avg_dist;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public DesignRuleHelpers.RemoteFilterFactory Factory;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public DesignRuleHelpers.RemoteFilterSpecializer<TFirst> Parent;
            [DebuggerNonUserCode]
            internal RemoteFilterInner(double AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR, double min_avg_dist, DesignRuleHelpers.RemoteFilterFactory factory, DesignRuleHelpers.RemoteFilterSpecializer<TFirst> parent)
            {
                this.AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR = AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR;
                this.min_avg_dist = min_avg_dist;
                Factory = factory;
                Parent = parent;
            }
            [DebuggerNonUserCode]
            public override object Specialize<TThird>()
            {
                return new DesignRuleHelpers.RemoteSegmentFold<TFirst, TSecond, TThird>(AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR, min_avg_dist, Factory, Parent, this);
            }
        }
        /// <summary>
        /// Fold step that splits segments by their average distance. State is (first list, second
        /// list), and only the segment's object is stored, so a large circle whose four edges pass
        /// through can be added up to four times.
        /// </summary>
        [Serializable]
        internal sealed class RemoteSegmentFold<TFirst, TSecond, TThird> : OptimizedClosures.FSharpFunc<Tuple<FSharpList<TFirst>, FSharpList<TFirst>>, Tuple<Tuple<TFirst, TSecond, TThird>, double>, Tuple<FSharpList<TFirst>, FSharpList<TFirst>>>
        {
            public double AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR;
            public double min_avg_dist;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public DesignRuleHelpers.RemoteFilterFactory Factory;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public DesignRuleHelpers.RemoteFilterSpecializer<TFirst> Specializer;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public DesignRuleHelpers.RemoteFilterInner<TFirst, TSecond> Inner;
            [DebuggerNonUserCode]
            internal RemoteSegmentFold(double AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR, double min_avg_dist, DesignRuleHelpers.RemoteFilterFactory factory, DesignRuleHelpers.RemoteFilterSpecializer<TFirst> specializer, DesignRuleHelpers.RemoteFilterInner<TFirst, TSecond> inner)
            {
                this.AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR = AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR;
                this.min_avg_dist = min_avg_dist;
                this.Factory = factory;
                this.Specializer = specializer;
                this.Inner = inner;
            }

            /// <summary>
            /// A segment goes into the first list when its average divided by min_avg_dist is
            /// greater than the factor; otherwise it goes into the second list.
            /// </summary>
            public override Tuple<FSharpList<TFirst>, FSharpList<TFirst>> Invoke(Tuple<FSharpList<TFirst>, FSharpList<TFirst>> state, Tuple<Tuple<TFirst, TSecond, TThird>, double> segment_with_dist)
            {
                var filtered_segments = state.Item1;
                var remote_segments = state.Item2;
                var segment_avg_dist = segment_with_dist.Item2;
                var segment_object = segment_with_dist.Item1.Item1;
                // Default outcome: the object is prepended to the second list and the first list
                // is unchanged.
                var filtered_remote_segments = new Tuple<FSharpList<TFirst>, FSharpList<TFirst>>(
                    filtered_segments,
                    FSharpList<TFirst>.Cons(segment_object, remote_segments));

                // When the smallest average is at most 0.001 inch in native units, every segment
                // goes to the second list. This also stops the ratio below from being computed
                // with a zero or near-zero divisor.
                if(this.min_avg_dist <= FGLOBAL.inch.to_native(0.001)) {
                    return filtered_remote_segments;
                }

                // For example, with min 2.0 and factor 3, an average of 7 gives 3.5 and goes to
                // the first list, while an average of 6 gives exactly 3.0 and goes to the second.
                if (segment_avg_dist / this.min_avg_dist > this.AVG_DISTANCE_OF_REMOTE_SEGMENTS_FACTOR)
                {
                    return new Tuple<FSharpList<TFirst>, FSharpList<TFirst>>(
                        FSharpList<TFirst>.Cons(segment_object, filtered_segments),
                        remote_segments);
                }
                else
                {
                    return filtered_remote_segments;
                }
            }
        }
        /// <summary>
        /// Fold step that grows a rectangle by each object, using the UnionRects method of the
        /// captured design rule check.
        /// </summary>
        [Serializable]
        internal sealed class UnionRectangle : OptimizedClosures.FSharpFunc<FRECTD, CFEngineObject, FRECTD>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public CFDesignRuleCheck DesignRuleCheck;
            
            [DebuggerNonUserCode]
            internal UnionRectangle(CFDesignRuleCheck designRuleCheck)
            {
                DesignRuleCheck = designRuleCheck;
            }

            override
            public FRECTD Invoke(FRECTD rect, CFEngineObject obj)
            {
                return DesignRuleCheck.UnionRects(rect, obj);
            }
        }
        /// <summary>
        /// Fold step for membership: it becomes true once an element equals obj under F# generic
        /// equality and stays true, but it still visits every element.
        /// </summary>
        [Serializable]
        internal sealed class ContainsObject : OptimizedClosures.FSharpFunc<bool, CFEngineObject, bool>
        {
            public CFEngineObject obj;

            [DebuggerNonUserCode]
            internal ContainsObject(CFEngineObject obj)
            {
                this.obj = obj;
            }

            override
            public bool Invoke(bool present, CFEngineObject curr_obj)
            {
                // Equality is structural or overridden Equals, not reference identity unless
                // CFEngineObject defines it that way.
                if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<CFEngineObject>(obj, curr_obj))
                {
                    return true;
                }
                return present;
            }
        }
        /// <summary>
        /// Fold step over points that returns the smallest distance from obj's temporary bound
        /// rectangle to any point. null_min_dist is the seed value that marks "no distance yet".
        /// </summary>
        [Serializable]
        internal sealed class BoundRectDistance : OptimizedClosures.FSharpFunc<double, Tuple<double, double>, double>
        {
            public CFEngineObject obj;
            public double null_min_dist;

            [DebuggerNonUserCode]
            internal BoundRectDistance(CFEngineObject obj, double null_min_dist)
            {
                this.obj = obj;
                this.null_min_dist = null_min_dist;
            }

            override
            public double Invoke(double curr_min_dist, Tuple<double, double> curr_point)
            {
                // The distance is measured from the rectangle returned by GetTempBoundRect, not
                // from the object's exact shape.
                double dist = obj.GetTempBoundRect.GetDistanceToPoint(curr_point);
                // While the accumulator still holds the sentinel, the first measured distance
                // replaces it. A real running minimum that equals the sentinel value is also
                // replaced by the next distance.
                if (curr_min_dist == this.null_min_dist)
                {
                    return dist;
                }
                if (dist < curr_min_dist)
                {
                    return dist;
                }
                return curr_min_dist;
            }
        }
        [Serializable]
        internal sealed partial class FarSegmentFilter : OptimizedClosures.FSharpFunc<FSharpList<CFEngineObject>, CFEngineObject, FSharpList<CFEngineObject>>
        {
            /// <summary>
            /// Rectangle fixed at construction for this fold step, whose state is the object list
            /// built so far.
            /// </summary>
            public FRECTD BoardRect;
            /// <summary>
            /// Distance threshold fixed at construction, alongside the rectangle.
            /// </summary>
            public double distance_limit;
            [DebuggerNonUserCode]
            internal FarSegmentFilter(FRECTD BoardRect, double distance_limit)
            {
                this.BoardRect = BoardRect;
                this.distance_limit = distance_limit;
            }
        }
    }
}
