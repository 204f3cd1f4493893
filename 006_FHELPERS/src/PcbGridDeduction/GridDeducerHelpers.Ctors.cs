/*
 * Constructors for the nested helper classes of GridDeducerHelpers, each only copying its
 * arguments into same-named members. Every class keeps a GridDeducer reference, and some also keep
 * the coordinate pair array, a length and two indices. Nothing is checked, and arrays and deducers
 * are stored by reference, so callers and these instances share them.
 */
using System;
using FHELPERS;

namespace PcbGridDeduction
{
    internal static partial class GridDeducerHelpers
    {
        internal partial class CountDivisibleClosure
        {
            internal CountDivisibleClosure(GridDeducer @this, Tuple<double, double>[] coors)
            {
                this.@this = @this;
                this.coors = coors;
            }
        }

        internal partial class InsertMinDiffClosure
        {
            internal InsertMinDiffClosure(GridDeducer @this)
            {
                this.@this = @this;
            }
        }

        internal partial class MinDiffFolderClosure
        {
            internal MinDiffFolderClosure(GridDeducer @this, Tuple<double, double>[] coors, int len, int FirstIndex, int SecondIndex, GridDeducer deducer)
            {
                this.@this = @this;
                this.coors = coors;
                this.len = len;
                this.FirstIndex = FirstIndex;
                this.SecondIndex = SecondIndex;
                this.deducer = deducer;
            }
        }

        internal sealed partial class MaxValueSequence
        {
            /// <summary>
            /// Unlike the others, this constructor is public and stores an enumerator, a state and
            /// a current value exactly as given.
            /// </summary>
            public MaxValueSequence(GridDeducer @this, int Index, System.Collections.Generic.IEnumerator<int> @enum, int state, double current)
            {
                this.@this = @this;
                this.Index = Index;
                this.@enum = @enum;
                // The lowercase state parameter fills the member named State.
                this.State = state;
                this.current = current;
            }
        }

        internal partial class UpdateCountsClosure
        {
            internal UpdateCountsClosure(GridDeducer @this)
            {
                this.@this = @this;
            }
        }

        internal partial class CountFolderClosure
        {
            internal CountFolderClosure(GridDeducer @this, Tuple<double, double>[] coors, int len, int FirstIndex, int SecondIndex, GridDeducer deducer)
            {
                this.@this = @this;
                this.coors = coors;
                this.len = len;
                this.FirstIndex = FirstIndex;
                this.SecondIndex = SecondIndex;
                this.deducer = deducer;
            }
        }
    }
}
