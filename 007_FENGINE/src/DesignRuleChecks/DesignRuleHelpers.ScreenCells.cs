/*
 * Lays a uniform grid over a bounding rectangle and works with its cells by row-major index, with
 * every helper written as an F# function object. CellIndexer turns a point into the index of the
 * cell that holds it, clamping points past the right or bottom edge into the last column or row.
 * RectCellLister passes three corners of a rectangle through such an indexer and hands the corner
 * indices to RowRangeLister, which expands them into every covered index, row by row.
 * CellIndexSequence yields one empty CFEngineObject list per cell, and CurriedAdapter with
 * IntActionHolder rewraps curried two-int functions. The num_x given to the indexer and to the
 * listers must be the same grid width for their indices to agree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using FENGINE;
using FGLOBAL;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace DesignRuleChecks
{
    internal static partial class DesignRuleHelpers
    {
        // Nested Types
        internal sealed partial class IntActionHolder : FSharpFunc<int, Unit>
        {
            // Constructors
            [DebuggerNonUserCode]
            internal IntActionHolder(FSharpFunc<int, Unit> innerAction) => InnerAction = innerAction;

            // Methods
            public override Unit Invoke(int value) => InnerAction.Invoke(value);
        }

        /// <summary>
        /// Wraps a curried int -&gt; int -&gt; unit function; applying the first argument returns
        /// the partial result inside an IntActionHolder, which forwards the second argument
        /// unchanged.
        /// </summary>
        [Serializable]
        internal sealed class CurriedAdapter : FSharpFunc<int, FSharpFunc<int, Unit>>
        {
            // Instance Fields
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, Unit>> Inner;

            // Constructors
            [DebuggerNonUserCode]
            internal CurriedAdapter(FSharpFunc<int, FSharpFunc<int, Unit>> inner) => this.Inner = inner;

            // Methods
            public override FSharpFunc<int, Unit> Invoke(int value) => new IntActionHolder(Inner.Invoke(value));
        }

        /// <summary>
        /// Maps a point to its cell index in a grid of num_x columns and num_y rows, each cell
        /// CellSizeX by CellSizeY, anchored at the left and top of all_bound_rect.
        /// </summary>
        [Serializable]
        internal sealed class CellIndexer : FSharpFunc<Tuple<double, double>, int>
        {
            // Instance Fields
            public int num_y;
            public int num_x;
            public FRECTD all_bound_rect;
            public double CellSizeX;
            public double CellSizeY;

            // Constructors
            [DebuggerNonUserCode]
            internal CellIndexer(int num_y, int num_x, FRECTD all_bound_rect, double CellSizeX, double CellSizeY)
            {
                this.num_y = num_y;
                this.num_x = num_x;
                this.all_bound_rect = all_bound_rect;
                this.CellSizeX = CellSizeX;
                this.CellSizeY = CellSizeY;
            }

            // Methods
            public override int Invoke(Tuple<double, double> point)
            {
                // Offsets are measured from the rectangle's left and top, so that corner falls in
                // cell 0.
                var offset = new Tuple<double, double>(point.Item1 - all_bound_rect.left,
                                                      point.Item2 - all_bound_rect.top);
                // Floor rather than truncation keeps a slightly negative offset negative, so a
                // point before the left or top edge is rejected below instead of landing in column
                // or row 0.
                int x = (int)Math.Floor(offset.Item1 / CellSizeX);
                int y = (int)Math.Floor(offset.Item2 / CellSizeY);
                int index_x;
                // Points on or past the far edge are clamped into the last column; e.g. with left
                // 0, CellSizeX 10 and num_x 4, x = 35 gives column 3, and x = 50 gives 5, clamped
                // to 3.
                if (x > (num_x - 1))
                {
                    index_x = num_x - 1;
                }
                else
                {
                    index_x = x;
                }

                int index_y = y > (num_y - 1) ? num_y - 1 : y;
                // After the clamp only a negative index reaches this branch;
                // PrintFormatToStringThenFail raises an exception with the formatted message, so
                // no index is returned.
                if ((index_x > num_x) || (index_x < 0))
                {
                    ExtraTopLevelOperators.PrintFormatToStringThenFail((
                        new PrintfFormat<FSharpFunc<int, FSharpFunc<int, Unit>>, Unit, string,
                            Unit, Tuple<int, int>>("index_x (%d) is out of range (%d)"))).Invoke(index_x)
                        .Invoke(num_x);
                }

                if ((index_y > num_y) || (index_y < 0))
                {
                    ExtraTopLevelOperators.PrintFormatToStringThenFail((
                        new PrintfFormat<FSharpFunc<int, FSharpFunc<int, Unit>>, Unit, string,
                            Unit, Tuple<int, int>>("index_y (%d) is out of range (%d)"))).Invoke(index_y)
                        .Invoke(num_y);
                }

                // Row-major layout: continuing the example with y = 12 and CellSizeY 10 gives row
                // 1, so the index is 3 + 1 * 4 = 7.
                return index_x + (index_y * num_x);
            }
        }

        /// <summary>
        /// Lists the indices of a run of cells in one row and of the matching runs below it,
        /// stopping once a run's start passes right_bottom.
        /// </summary>
        [Serializable]
        internal sealed class RowRangeLister : FSharpFunc<Tuple<int, int>, FSharpList<int>>
        {
            // Instance Fields
            public int num_x;
            public int right_bottom;

            // Constructors
            [DebuggerNonUserCode]
            internal RowRangeLister(int num_x, int right_bottom)
            {
                this.num_x = num_x;
                this.right_bottom = right_bottom;
            }

            // Methods
            public override FSharpList<int> Invoke(Tuple<int, int> row)
            {
                int index_left = row.Item1;
                int index_right = row.Item2;
                // Each call takes index_left..index_right and then recurses one row down by adding
                // num_x to both ends. With num_x 4, row (1, 2) and right_bottom 10 this gives
                // [1;2], then [5;6], then [9;10], and (13, 14) ends with an empty list, so the
                // result is [1;2;5;6;9;10]. The recursion goes one level deeper per row.
                return index_left > right_bottom
                           ? FSharpList<int>.Empty
                           : Operators.op_Append(
                                 SeqModule.ToList(
                                     Operators.CreateSequence(Operators.OperatorIntrinsics.RangeInt32(index_left, 1,
                                                                                                     index_right))),
                                 Invoke(new Tuple<int, int>(index_left + num_x, index_right + num_x)));
            }
        }

        /// <summary>
        /// Lists every grid cell a rectangle overlaps, using GetCellIndex for point lookups and
        /// num_x as the row stride.
        /// </summary>
        [Serializable]
        internal sealed class RectCellLister : FSharpFunc<FRECTD, FSharpList<int>>
        {
            // Instance Fields
            public int num_x;
            public FSharpFunc<Tuple<double, double>, int> GetCellIndex;

            // Constructors
            [DebuggerNonUserCode]
            internal RectCellLister(int num_x, FSharpFunc<Tuple<double, double>, int> GetCellIndex)
            {
                this.num_x = num_x;
                this.GetCellIndex = GetCellIndex;
            }

            // Methods
            public override FSharpList<int> Invoke(FRECTD rect)
            {
                // The top-left and top-right cells bound the first row's run, and the bottom-right
                // cell only sets where the row walk stops, so the bottom-left corner is not
                // needed.
                int v_lefttop = GetCellIndex.Invoke(new Tuple<double, double>(rect.left, rect.top));
                int v_righttop = GetCellIndex.Invoke(new Tuple<double, double>(rect.right, rect.top));
                int v_rightbottom = GetCellIndex.Invoke(new Tuple<double, double>(rect.right, rect.bottom));
                // A new RowRangeLister is built for each rectangle because right_bottom depends on
                // that rectangle.
                FSharpFunc<Tuple<int, int>, FSharpList<int>> listRows = new RowRangeLister(num_x, v_rightbottom);
                return listRows.Invoke(new Tuple<int, int>(v_lefttop, v_righttop));
            }
        }

        /// <summary>
        /// Sequence state machine that yields num_x * num_y empty lists, one per cell. State is 0
        /// before the first step, 1 just after the range enumerator is created, 2 after an element
        /// is yielded, and 3 once finished or closed.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilationMapping(SourceConstructFlags.Closure)]
        [SpecialName]
        internal sealed class CellIndexSequence :
            Microsoft.FSharp.Core.CompilerServices.GeneratedSequenceBase<FSharpList<CFEngineObject>>
        {
            // Instance Fields
            public int num_y;
            public int num_x;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<int> @enum;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int State;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpList<CFEngineObject> current;

            // Constructors
            public CellIndexSequence(int num_y, int num_x, IEnumerator<int> @enum, int state,
                                     FSharpList<CFEngineObject> current)
            {
                this.num_y = num_y;
                this.num_x = num_x;
                this.@enum = @enum;
                this.State = state;
                this.current = current;
            }

            // Methods
            public override int GenerateNext(ref IEnumerable<FSharpList<CFEngineObject>> next)
            {
                // A finished sequence keeps reporting the end without touching the disposed
                // enumerator.
                if (State == 3)
                {
                    current = null;
                    return 0;
                }

                // Entering in state 0 creates the enumerator; entering in state 2 resumes it
                // directly.
                if (State != 1)
                {
                    if (State != 2)
                    {
                        // The range 1..num_x * num_y only supplies the number of elements, and its
                        // values are discarded. A zero or negative product gives an empty range,
                        // so the sequence ends on its first step.
                        @enum =
                            Operators.OperatorIntrinsics.RangeInt32(1, 1, num_x * num_y).GetEnumerator();
                        State = 1;
                    }

                    // Returning 1 signals that current holds the next element, which callers read
                    // through LastGenerated.
                    if (@enum.MoveNext())
                    {
                        State = 2;
                        current = FSharpList<CFEngineObject>.Empty;
                        return 1;
                    }
                }

                // Reached when the range is exhausted; the enumerator is disposed and cleared so
                // that Close has nothing left to release.
                State = 3;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(@enum);
                @enum = null;
                current = null;
                return 0;
            }

            /// <summary>
            /// Releases the range enumerator if one was created and moves to state 3.
            /// </summary>
            public override void Close()
            {
                Exception ex = null;
                while (true)
                {
                    if (State == 3)
                        break;
                    try
                    {
                        // State is set to 3 before Dispose, so even if Dispose throws, the loop
                        // ends on its next check and the exception is rethrown afterward.
                        if (State != 0)
                        {
                            State = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(@enum);
                        }

                        State = 3;
                        current = null;
                    }
                    catch (Exception exception)
                    {
                        // Objects thrown by other languages that are not Exceptions arrive wrapped
                        // in RuntimeWrappedException, so the inner object is taken out before it
                        // is kept.
                        object thrown = exception is RuntimeWrappedException
                                                 ? ((RuntimeWrappedException)exception).WrappedException
                                                 : exception;
                        ex = (Exception)thrown;
                    }
                }

                if (ex != null)
                    throw ex;
            }

            /// <summary>
            /// Closing is needed only in states 1 and 2, when a live enumerator may be held; a
            /// fresh or finished sequence has nothing to release.
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    switch (State)
                    {
                        case 0:
                        case 3: return false;
                    }

                    return true;
                }
            }

            public override FSharpList<CFEngineObject> LastGenerated
            {
                [DebuggerNonUserCode]
                get => current;
            }

            /// <summary>
            /// Each enumeration starts from a new instance in state 0 with the same dimensions, so
            /// separate enumerations never share an enumerator or state.
            /// </summary>
            [DebuggerNonUserCode]
            public override IEnumerator<FSharpList<CFEngineObject>> GetFreshEnumerator()
                => new CellIndexSequence(num_y, num_x, null, 0, null);
        }
    }
}
