using System;
using System.Collections.Generic;
using System.Resources;

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

using FKERNEL;
using FENGINE;
using FGLOBAL;
using PcbGridDeduction;

namespace FHELPERS
{
    /// <summary>
    /// Helper class, allows to find possible grid steps for given set of coordinates
    /// which can be both integer and real.
    /// </summary>
    [Serializable]
    public class GridDeducer
    {
        internal CFEngine m_Doc;
        internal double min_nonzero;             // differences not above this value are ignored
        internal double default_step;            // step returned when no divisible value was found
        internal double max_val;                 // initial value of every slot in the list of minimal differences

        public GridDeducer(CFEngine doc, double min_nonzero, double default_step, double max_val)
        {
            this.m_Doc = doc;
            this.min_nonzero = min_nonzero;
            this.default_step = default_step;
            this.max_val = max_val;
        }

        /// <summary>
        /// Drop last element of list.
        /// </summary>
        internal FSharpList<T> DropLast<T>(FSharpList<T> lst)
        {
            // Lists of zero or one item yield the empty list.
            if (Microsoft.FSharp.Collections.ListModule.Length<T>(lst) < 2)
            {
                return Microsoft.FSharp.Collections.FSharpList<T>.Empty; // smth like []
            }
            else
            {
                var first = lst.Head;
                var t = Microsoft.FSharp.Collections.ListModule.Tail<T>(lst);

                return FSharpList<T>.Cons(first, DropLast<T>(t));
            }
        }

        /// <summary>
        /// Get list of minimal coordinate differences in the set of an array of 2D coordinates [x1, y1], [x2, y2], [x3, y3]...
        /// </summary>
        internal FSharpList<double> GetMinCoorDifferences(Tuple<double, double>[] coors)
        {
            var len = coors.Length;
            // The list always holds 40 slots; slots never reached by a difference keep max_val.
            var mins = Microsoft.FSharp.Collections.ListModule.Replicate(40, max_val);

            // Puts value into the sorted list of minimal differences, dropping its last item.
            FSharpList<double> put_min_if_not_below_zero(double value, FSharpList<double> lst)
            {
                if (lst.IsEmpty) return lst;
                // Zero and other differences not above min_nonzero are skipped, so identical
                // coordinates add nothing.
                if (value <= min_nonzero) return lst;

                var head = lst.Head;
                if (value == head) return lst;
                // Inserting drops the last item, so the list length stays fixed while a larger
                // entry falls off the end.
                if (value < head)  return FSharpList<double>.Cons(value, DropLast(lst));
                else               return FSharpList<double>.Cons(head, put_min_if_not_below_zero(value, lst.Tail));
            }

            // Walks over every pair of coordinates, one pass of the loop per pair.
            FSharpList<double> min_diff(int i, int j, FSharpList<double> current)
            {
                // Fewer than two coordinates never enter this loop, so the list of max_val slots
                // is returned unchanged.
                while (i < len - 1)
                {
                    var (ox, oy) = coors[i];
                    var (cx, cy) = coors[j];

                    var dx = Math.Abs(ox - cx);
                    var dy = Math.Abs(oy - cy);

                    // j runs from i + 1 to the last index, then i advances with j = i + 2; each
                    // unordered pair is visited once. For len = 3 the pairs are (0,1), (0,2),
                    // (1,2).
                    var (next_i, next_j) = (j >= len - 1) ? (i + 1, i + 2) : (i, j + 1);

                    var with_dx = put_min_if_not_below_zero(dx, current);
                    var with_dy = put_min_if_not_below_zero(dy, with_dx);

                    (i, j, current) = (next_i, next_j, with_dy);
                }
                return current;
            }

            return min_diff(0, 1, mins);
        }

        /// <summary>
        /// For every candidate step in mindiffs, the number of coordinate differences (x and y of
        /// every pair) that are whole multiples of it.
        /// </summary>
        internal FSharpList<Tuple<double, int>> CountDivisibleCoorDifferences(Tuple<double, double>[] coors, IEnumerable<double> mindiffs)
        {
            FSharpList<Tuple<double, int>> counts = SeqModule.ToList(new GridDeducerHelpers.MinDiffCountSequence(mindiffs, 0.0, null, 0, null));
            return GridDeducerHelpers.BuildCountFolder(this, coors, coors.Length, 0, 1).Invoke(counts);
        }

        /// <summary>
        /// Deduces the grid step of the board from the positions of its pads and holes and the
        /// reference points of its footprints.
        /// </summary>
        public double Deduce()
        {
            CFEngineObject[] pads = m_Doc.GetObjects(EngineObjectType.EngineObjectType_Pad);
            CFEngineObject[] holes = m_Doc.GetObjects(EngineObjectType.EngineObjectType_Hole);
            CFEngineObject[] footprints = m_Doc.GetObjects(EngineObjectType.EngineObjectType_Box);
            Tuple<double, double>[] coors = SeqModule.ToArray(new GridDeducerHelpers.CoordinateSequence(footprints, holes, pads, null, null, null, null, null, null, null, null, null, null, null, 0, null));
            FSharpList<double> mindiffs = GetMinCoorDifferences(coors);
            FSharpList<Tuple<double, int>> counts = CountDivisibleCoorDifferences(coors, mindiffs);
            return GetValueWithMaxDivisibleCount(counts);
        }

        /// <summary>
        /// Get value which has max division count, i.e. can be divided
        /// more times than others. If no such value can be found, default step is returned.
        /// </summary>
        internal double GetValueWithMaxDivisibleCount(FSharpList<Tuple<double, int>> counts)
        {
            var (maxcount, curdiff) = Microsoft.FSharp.Collections.ListModule.Fold<Tuple<double, int>, Tuple<int, double>>(
                                    FuncConvert.FromFunc<Tuple<int, double>, Tuple<double, int>, Tuple<int, double>>((acc, item) =>
                                        (item.Item2 > acc.Item1) ? new Tuple<int, double>(item.Item2, item.Item1)
                                                                 : new Tuple<int, double>(acc.Item1, acc.Item2)),
                                    new Tuple<int, double>(0, 0.0),
                                    counts);

            // A count of zero on every item, or an empty list, leaves the seed (0, 0.0), which
            // yields the default step.
            return (maxcount == 0) ? default_step : curdiff;
        }
    }
}
