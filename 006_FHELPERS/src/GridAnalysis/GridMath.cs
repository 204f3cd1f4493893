/*
 * Supports deducing a grid from board coordinates through F# sequence and closure types. One
 * sequence yields the reference points of pads, holes and footprints. Two pair-walking folds
 * gather the smallest nonzero axis differences and count how many differences each candidate
 * divides, and a selector keeps the candidate with the highest count. The sequences share one
 * protocol: GenerateNext advances a numbered state, Close disposes whichever inner enumerator is
 * live, and GetFreshEnumerator restarts from state 0. The inserters read the GridDeducer fields
 * min_nonzero and max_val on every step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using FENGINE;
using FHELPERS;
using FKERNEL;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace GridAnalysis
{
	internal static partial class GridMath
	{
		[Serializable]
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		[SpecialName]
		[CompilationMapping(SourceConstructFlags.Closure)]
		internal sealed class RefPointSequence : GeneratedSequenceBase<Tuple<double, double>>
		{
			public CFEngineObject[] Footprints;

			public CFEngineObject[] Holes;

			public CFEngineObject[] Pads;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public IEnumerator<CFEngineObject> padEnumerator;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public IEnumerator<CFEngineObject> holeEnumerator;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public IEnumerator<CFEngineObject> footprintEnumerator;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public int state;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Tuple<double, double> current;

			/// <summary>
			/// GetFreshEnumerator passes null enumerators, state 0 and a null current, so every
			/// enumeration begins before the pad phase.
			/// </summary>
			public RefPointSequence(CFEngineObject[] Footprints, CFEngineObject[] Holes, CFEngineObject[] Pads, IEnumerator<CFEngineObject> padEnumerator, IEnumerator<CFEngineObject> holeEnumerator, IEnumerator<CFEngineObject> footprintEnumerator, int state, Tuple<double, double> current)
			{
				this.Footprints = Footprints;
				this.Holes = Holes;
				this.Pads = Pads;
				this.padEnumerator = padEnumerator;
				this.holeEnumerator = holeEnumerator;
				this.footprintEnumerator = footprintEnumerator;
				this.state = state;
				this.current = current;
			}

			/// <summary>
			/// Returns 1 when a point was stored in current for LastGenerated, or 0 once all three
			/// arrays are exhausted; next is never assigned. Each phase falls through to the
			/// following one when its array is empty, so empty Pads and Holes go straight to the
			/// footprints.
			/// </summary>
			public override int GenerateNext(ref IEnumerable<Tuple<double, double>> next)
			{
				if (state == 0)
				{
					padEnumerator = ((IEnumerable<CFEngineObject>)Pads).GetEnumerator();
					state = 1;
					if (padEnumerator.MoveNext())
					{
						return YieldPad();
					}
				}
				else if (state == 2 && padEnumerator.MoveNext())
				{
					return YieldPad();
				}
				if (state <= 2)
				{
					// State is set to 7 before Dispose, so a throwing Dispose leaves the sequence
					// finished rather than stuck mid-phase.
					state = 7;
					LanguagePrimitives.IntrinsicFunctions.Dispose(padEnumerator);
					padEnumerator = null;
					holeEnumerator = ((IEnumerable<CFEngineObject>)Holes).GetEnumerator();
					state = 3;
					if (holeEnumerator.MoveNext())
					{
						return YieldHole();
					}
				}
				else if (state == 4 && holeEnumerator.MoveNext())
				{
					return YieldHole();
				}
				if (state <= 4)
				{
					state = 7;
					LanguagePrimitives.IntrinsicFunctions.Dispose(holeEnumerator);
					holeEnumerator = null;
					footprintEnumerator = ((IEnumerable<CFEngineObject>)Footprints).GetEnumerator();
					state = 5;
					if (footprintEnumerator.MoveNext())
					{
						return YieldFootprint();
					}
				}
				else if (state == 6 && footprintEnumerator.MoveNext())
				{
					return YieldFootprint();
				}
				if (state <= 6)
				{
					state = 7;
					LanguagePrimitives.IntrinsicFunctions.Dispose(footprintEnumerator);
					footprintEnumerator = null;
					state = 7;
				}
				// Reached after the footprint phase ends or when called again in state 7, which
				// keeps returning 0.
				current = null;
				return 0;
			}

			private int YieldPad()
			{
				// The cast throws InvalidCastException if Pads holds an element that is not a
				// CFEnginePad; the same holds for holes and footprints below.
				CFEnginePad pad = (CFEnginePad)padEnumerator.Current;
				CFKernelObject kernelObject = pad.GetKernelObject;
				state = 2;
				current = kernelObject.position;
				return 1;
			}

			private int YieldHole()
			{
				CFEngineHole hole = (CFEngineHole)holeEnumerator.Current;
				CFKernelObject kernelObject = hole.GetKernelObject;
				state = 4;
				current = kernelObject.position;
				return 1;
			}

			private int YieldFootprint()
			{
				CFEngineFootprintPCB footprint = (CFEngineFootprintPCB)footprintEnumerator.Current;
				state = 6;
				// Footprints contribute GetRefPoint, whereas pads and holes contribute the
				// position of their kernel object.
				current = footprint.GetRefPoint;
				return 1;
			}

			/// <summary>
			/// Disposes only the enumerator of the phase the state names, then marks the sequence
			/// finished. An exception from Dispose is unwrapped from RuntimeWrappedException, kept,
			/// and rethrown after the loop. Because state is set to 7 before each Dispose, the loop
			/// runs at most once.
			/// </summary>
			public override void Close()
			{
				Exception error = null;
				while (state != 7)
				{
					try
					{
						switch (state)
						{
						case 0:
							break;
						case 1:
						case 2:
							state = 7;
							LanguagePrimitives.IntrinsicFunctions.Dispose(padEnumerator);
							break;
						case 3:
						case 4:
							state = 7;
							LanguagePrimitives.IntrinsicFunctions.Dispose(holeEnumerator);
							break;
						default:
							state = 7;
							LanguagePrimitives.IntrinsicFunctions.Dispose(footprintEnumerator);
							break;
						}
						state = 7;
						current = null;
					}
					catch (Exception anonymous)
					{
						object wrappedException = (anonymous is RuntimeWrappedException) ? ((RuntimeWrappedException)anonymous).WrappedException : anonymous;
						Exception exception = (Exception)wrappedException;
						error = exception;
					}
				}
				if (error != null)
				{
					throw error;
				}
			}

			/// <summary>
			/// True only when iteration has started and not finished, meaning an inner enumerator
			/// may still need disposal.
			/// </summary>
			public override bool CheckClose
			{
				get
				{
					int num = state;
					if (num == 0)
					{
						return false;
					}
					if (num != 7)
					{
						return true;
					}
					return false;
				}
			}

			[DebuggerNonUserCode]
			public override Tuple<double, double> LastGenerated
			{
				get
				{
					return current;
				}
			}

			[DebuggerNonUserCode]
			public override IEnumerator<Tuple<double, double>> GetFreshEnumerator()
			{
				return new RefPointSequence(Footprints, Holes, Pads, null, null, null, 0, null);
			}
		}

		[Serializable]
		internal sealed class CoorDifferenceCounter : OptimizedClosures.FSharpFunc<Tuple<double, double>[], IEnumerable<double>, FSharpList<Tuple<double, int>>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public GridDeducer deducer;

			public override FSharpList<Tuple<double, int>> Invoke(Tuple<double, double>[] coors, IEnumerable<double> mindiffs)
			{
				return deducer.CountDivisibleCoorDifferences(coors, mindiffs);
			}

			[DebuggerNonUserCode]
			internal CoorDifferenceCounter(GridDeducer deducer) : base()
			{
				this.deducer = deducer;
			}
		}

		[Serializable]
		internal sealed partial class MinDiffInserter : OptimizedClosures.FSharpFunc<double, FSharpList<double>, FSharpList<double>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public GridDeducer @this;

			public override FSharpList<double> Invoke(double value, FSharpList<double> mins)
			{
				if (mins.IsEmpty || value <= @this.min_nonzero)
				{
					return mins;
				}
				double num = mins[0];
				if (value == num)
				{
					return mins;
				}
				if (value < num)
				{
					// Example: mins [0.5, 2.0], value 1.0. 0.5 is kept, then 1.0 < 2.0, so the
					// result is 1.0 prepended to DropLast of [2.0].
					return FSharpList<double>.Cons(value, @this.DropLast<double>(mins));
				}
				return FSharpList<double>.Cons(num, FSharpFunc<double, FSharpList<double>>.InvokeFast<FSharpList<double>>(this, value, ListModule.Tail<double>(mins)));
			}
		}

		[Serializable]
		internal sealed class MinDiffFolder : OptimizedClosures.FSharpFunc<int, int, FSharpList<double>, FSharpList<double>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public GridDeducer @this;

			public Tuple<double, double>[] coors;

			public int len;

			public override FSharpList<double> Invoke(int i, int j, FSharpList<double> mins)
			{
				FSharpFunc<double, FSharpFunc<FSharpList<double>, FSharpList<double>>> inserter = new MinDiffInserter(@this);
				// Stops once i reaches the last index; with len 0 or 1 and a start at i = 0, mins
				// is returned untouched.
				if (i >= len - 1)
				{
					return mins;
				}
				Tuple<double, double> first = coors[i];
				Tuple<double, double> second = coors[j];
				double diffX = Math.Abs(first.Item1 - second.Item1);
				double diffY = Math.Abs(first.Item2 - second.Item2);
				Tuple<int, int> nextPair;
				// Example with len 3 starting at (0,1): visits (0,1), (0,2) and (1,2), then moves
				// to (2,3), which stops before coors[3] is read.
				if (j >= len - 1)
				{
					nextPair = new Tuple<int, int>(i + 1, i + 2);
				}
				else
				{
					nextPair = new Tuple<int, int>(i, j + 1);
				}
				FSharpList<double> afterX = inserter.Invoke(diffX).Invoke(mins);
				FSharpList<double> afterY = inserter.Invoke(diffY).Invoke(afterX);
				return FSharpFunc<int, int>.InvokeFast<FSharpFunc<FSharpList<double>, FSharpList<double>>>(this, nextPair.Item1, nextPair.Item2).Invoke(afterY);
			}
		}

		[Serializable]
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		[SpecialName]
		[CompilationMapping(SourceConstructFlags.Closure)]
		internal sealed partial class MaxValSequence : GeneratedSequenceBase<double>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public GridDeducer @this;

			public int upperBound;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public IEnumerator<int> enumerator;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public int state;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public double current;

			public override int GenerateNext(ref IEnumerable<double> next)
			{
				if (state == 0)
				{
					// A range from 1 to upperBound with step 1 serves only as a repeat counter;
					// its integer values are never used.
					enumerator = Operators.OperatorIntrinsics.RangeInt32(1, 1, upperBound).GetEnumerator();
					state = 1;
					if (enumerator.MoveNext())
					{
						return YieldMaxVal();
					}
				}
				else if (state == 2 && enumerator.MoveNext())
				{
					return YieldMaxVal();
				}
				if (state <= 2)
				{
					state = 3;
					LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
					enumerator = null;
					state = 3;
				}
				// A finished sequence resets current to 0.0, so LastGenerated returns 0.0 after
				// the end.
				current = 0.0;
				return 0;
			}

			private int YieldMaxVal()
			{
				state = 2;
				current = @this.max_val;
				return 1;
			}

			public override void Close()
			{
				Exception error = null;
				while (state != 3)
				{
					try
					{
						// In state 0 no enumerator exists yet, so only the state and current are
						// reset.
						if (state != 0)
						{
							state = 3;
							LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
						}
						state = 3;
						current = 0.0;
					}
					catch (Exception anonymous)
					{
						object wrappedException = (anonymous is RuntimeWrappedException) ? ((RuntimeWrappedException)anonymous).WrappedException : anonymous;
						Exception exception = (Exception)wrappedException;
						error = exception;
					}
				}
				if (error != null)
				{
					throw error;
				}
			}

			public override bool CheckClose
			{
				get
				{
					int num = state;
					if (num == 0)
					{
						return false;
					}
					if (num != 3)
					{
						return true;
					}
					return false;
				}
			}

			[DebuggerNonUserCode]
			public override double LastGenerated
			{
				get
				{
					return current;
				}
			}

			[DebuggerNonUserCode]
			public override IEnumerator<double> GetFreshEnumerator()
			{
				return new MaxValSequence(@this, upperBound, null, 0, 0.0);
			}
		}

		[Serializable]
		internal sealed partial class CountDiffInserter : OptimizedClosures.FSharpFunc<double, FSharpList<Tuple<double, int>>, FSharpList<Tuple<double, int>>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public GridDeducer @this;

			public override FSharpList<Tuple<double, int>> Invoke(double value, FSharpList<Tuple<double, int>> cnts)
			{
				// Uses a strict less-than, unlike MinDiffInserter, so a value equal to min_nonzero
				// is still counted.
				if (cnts.IsEmpty || value < @this.min_nonzero)
				{
					return cnts;
				}
				Tuple<double, int> first = cnts[0];
				double diff = first.Item1;
				int count = first.Item2;
				Tuple<double, int> head;
				// Entries whose difference is at or above max_val are never counted, which also
				// avoids dividing by them.
				if (diff >= @this.max_val)
				{
					head = cnts[0];
				}
				else
				{
					double ratio = value / diff;
					// The test accepts a ratio whose fractional part is below 0.001 and which is
					// at least 1. Example with diff 0.5: value 1.5 gives ratio 3.0 and is counted,
					// value 1.25 gives 2.5 and is not, and value 0.25 gives 0.5 and is rejected by
					// the second condition. A ratio just under an integer, such as 2.9995, fails
					// the first condition.
					if (Math.Abs(Math.Floor(ratio) - ratio) < 0.001 && ratio >= 1.0)
					{
						head = new Tuple<double, int>(diff, count + 1);
					}
					else
					{
						head = cnts[0];
					}
				}
				return FSharpList<Tuple<double, int>>.Cons(head, FSharpFunc<double, FSharpList<Tuple<double, int>>>.InvokeFast<FSharpList<Tuple<double, int>>>(this, value, ListModule.Tail<Tuple<double, int>>(cnts)));
			}
		}

		[Serializable]
		internal sealed class CountDiffFolder : OptimizedClosures.FSharpFunc<int, int, FSharpList<Tuple<double, int>>, FSharpList<Tuple<double, int>>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public GridDeducer @this;

			public Tuple<double, double>[] coors;

			public int len;

			public override FSharpList<Tuple<double, int>> Invoke(int i, int j, FSharpList<Tuple<double, int>> counts)
			{
				FSharpFunc<double, FSharpFunc<FSharpList<Tuple<double, int>>, FSharpList<Tuple<double, int>>>> inserter = new CountDiffInserter(@this);
				// Stops once i reaches the last index, returning the counts accumulated so far.
				if (i >= len - 1)
				{
					return counts;
				}
				Tuple<double, double> first = coors[i];
				Tuple<double, double> second = coors[j];
				double diffX = Math.Abs(first.Item1 - second.Item1);
				double diffY = Math.Abs(first.Item2 - second.Item2);
				Tuple<int, int> nextPair;
				if (j >= len - 1)
				{
					nextPair = new Tuple<int, int>(i + 1, i + 2);
				}
				else
				{
					nextPair = new Tuple<int, int>(i, j + 1);
				}
				FSharpList<Tuple<double, int>> afterX = inserter.Invoke(diffX).Invoke(counts);
				FSharpList<Tuple<double, int>> afterY = inserter.Invoke(diffY).Invoke(afterX);
				return FSharpFunc<int, int>.InvokeFast<FSharpFunc<FSharpList<Tuple<double, int>>, FSharpList<Tuple<double, int>>>>(this, nextPair.Item1, nextPair.Item2).Invoke(afterY);
			}
		}

		[Serializable]
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		[SpecialName]
		[CompilationMapping(SourceConstructFlags.Closure)]
		internal sealed class MinDiffPairSequence : GeneratedSequenceBase<Tuple<double, int>>
		{
			public IEnumerable<double> mindiffs;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public IEnumerator<double> enumerator;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public int state;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Tuple<double, int> current;

			public MinDiffPairSequence(IEnumerable<double> mindiffs, IEnumerator<double> enumerator, int state, Tuple<double, int> current)
			{
				this.mindiffs = mindiffs;
				this.enumerator = enumerator;
				this.state = state;
				this.current = current;
			}

			public override int GenerateNext(ref IEnumerable<Tuple<double, int>> next)
			{
				if (state == 0)
				{
					// mindiffs is enumerated afresh on every run, so a lazy source is re-evaluated
					// for each fresh enumerator.
					enumerator = mindiffs.GetEnumerator();
					state = 1;
					if (enumerator.MoveNext())
					{
						return YieldPair();
					}
				}
				else if (state == 2 && enumerator.MoveNext())
				{
					return YieldPair();
				}
				if (state <= 2)
				{
					state = 3;
					LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
					enumerator = null;
					state = 3;
				}
				current = null;
				return 0;
			}

			private int YieldPair()
			{
				double diff = enumerator.Current;
				state = 2;
				current = new Tuple<double, int>(diff, 0);
				return 1;
			}

			public override void Close()
			{
				Exception error = null;
				while (state != 3)
				{
					try
					{
						if (state != 0)
						{
							state = 3;
							LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
						}
						state = 3;
						current = null;
					}
					catch (Exception anonymous)
					{
						object wrappedException = (anonymous is RuntimeWrappedException) ? ((RuntimeWrappedException)anonymous).WrappedException : anonymous;
						Exception exception = (Exception)wrappedException;
						error = exception;
					}
				}
				if (error != null)
				{
					throw error;
				}
			}

			public override bool CheckClose
			{
				get
				{
					int num = state;
					if (num == 0)
					{
						return false;
					}
					if (num != 3)
					{
						return true;
					}
					return false;
				}
			}

			[DebuggerNonUserCode]
			public override Tuple<double, int> LastGenerated
			{
				get
				{
					return current;
				}
			}

			[DebuggerNonUserCode]
			public override IEnumerator<Tuple<double, int>> GetFreshEnumerator()
			{
				return new MinDiffPairSequence(mindiffs, null, 0, null);
			}
		}

		[Serializable]
		internal sealed class MaxCountSelector : FSharpFunc<Tuple<double, int>, Tuple<int, double>>
		{
			public int maxcount;

			public double curdiff;

			[DebuggerNonUserCode]
			internal MaxCountSelector(int maxcount, double curdiff) : base()
			{
				this.maxcount = maxcount;
				this.curdiff = curdiff;
			}

			public override Tuple<int, double> Invoke(Tuple<double, int> tupledArg)
			{
				double diff = tupledArg.Item1;
				int count = tupledArg.Item2;
				Tuple<int, double> result;
				if (count > maxcount)
				{
					result = new Tuple<int, double>(count, diff);
				}
				else
				{
					result = new Tuple<int, double>(maxcount, curdiff);
				}
				return result;
			}
		}

		[Serializable]
		internal sealed class MaxCountSelectorFactory : FSharpFunc<Tuple<int, double>, FSharpFunc<Tuple<double, int>, Tuple<int, double>>>
		{
			[DebuggerNonUserCode]
			internal MaxCountSelectorFactory() : base()
			{
			}

			public override FSharpFunc<Tuple<double, int>, Tuple<int, double>> Invoke(Tuple<int, double> tupledArg)
			{
				int maxcount = tupledArg.Item1;
				double curdiff = tupledArg.Item2;
				return new MaxCountSelector(maxcount, curdiff);
			}

			internal static readonly MaxCountSelectorFactory Instance = new MaxCountSelectorFactory();
		}
	}
}
