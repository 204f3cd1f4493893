/*
 * Supplies the callable pieces that the design rule checks plug into list folds and lazy
 * sequences. A two-step generic factory produces a mapper that folds (footprint type, optional
 * orientation, item) triples into a list of items. A lazy sequence picks out footprints that have
 * a guessed polar type and orientation. Fold steps sort holes or circles by size into two lists,
 * and another fold step keeps pairs unique regardless of their order. Small adapters forward pair
 * reports to CFDesignRuleCheck.AddError, and a second lazy sequence walks the cells a silk object
 * covers to find overlapping footprints; both sequences keep their progress between calls in a pc
 * field.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using FENGINE;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace DesignRuleChecks
{
	internal static partial class DesignRuleHelpers
	{
		internal sealed partial class SpecializerFactory : FSharpTypeFunc
		{
			/// <summary>
			/// Specialize&lt;TOrientation&gt; fixes the first type argument and the returned
			/// wrapper fixes the second, so callers specialize twice, orientation type first,
			/// before they get an OrientationListMapper.
			/// </summary>
			[DebuggerNonUserCode]
			public override object Specialize<TOrientation>()
			{
				return new DesignRuleHelpers.SpecializerWrapper<TOrientation>(this);
			}

			/// <summary>
			/// The factory holds no state, so this one shared object serves every specialization.
			/// </summary>
			internal static readonly DesignRuleHelpers.SpecializerFactory Instance = new DesignRuleHelpers.SpecializerFactory();
		}

		[Serializable]
		internal sealed class SpecializerWrapper<TOrientation> : FSharpTypeFunc
		{
			[DebuggerNonUserCode]
			internal SpecializerWrapper(DesignRuleHelpers.SpecializerFactory factory)
			{
				// Kept so that the mapper created later can reach the factory it came from.
				this.Factory = factory;
			}

			[DebuggerNonUserCode]
			public override object Specialize<TItem>()
			{
				// Both type arguments are known at this point, so this is where a usable function
				// is finally produced.
				return new DesignRuleHelpers.OrientationListMapper<TOrientation, TItem>(this.Factory, this);
			}

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public DesignRuleHelpers.SpecializerFactory Factory;
		}

		[Serializable]
		internal sealed class OrientationListMapper<TOrientation, TItem> : FSharpFunc<FSharpList<Tuple<FootprintType, FSharpOption<TOrientation>, TItem>>, FSharpList<TItem>>
		{
			[DebuggerNonUserCode]
			internal OrientationListMapper(DesignRuleHelpers.SpecializerFactory factory, DesignRuleHelpers.SpecializerWrapper<TOrientation> outerFactory)
			{
				this.Factory = factory;
				this.OuterFactory = outerFactory;
			}

			/// <summary>
			/// Folds the input list with OrientFoldPair, built from GroupFoldStep and
			/// OrientGroupTypeFunc, and returns the TItem list that fold yields. The state starts
			/// as FootprintType.NONE with two empty lists; what is kept or grouped is decided by
			/// those two step functions, not here.
			/// </summary>
			public override FSharpList<TItem> Invoke(FSharpList<Tuple<FootprintType, FSharpOption<TOrientation>, TItem>> orients)
			{
				FSharpTypeFunc leftFunc = DesignRuleHelpers.GroupFoldStep.Instance;
				FSharpTypeFunc rightFunc = DesignRuleHelpers.OrientGroupTypeFunc.Instance;
				FSharpTypeFunc folder = new DesignRuleHelpers.OrientFoldPair(leftFunc, rightFunc);
				Tuple<FootprintType, FSharpList<TItem>, FSharpList<Tuple<FSharpOption<TOrientation>, TItem>>> state = new Tuple<FootprintType, FSharpList<TItem>, FSharpList<Tuple<FSharpOption<TOrientation>, TItem>>>(FootprintType.NONE, FSharpList<TItem>.Empty, FSharpList<Tuple<FSharpOption<TOrientation>, TItem>>.Empty);
				// The folder is specialized with TItem first and TOrientation second. The cast to
				// a curried function of state, then list, holds only for that order, so swapping
				// the two calls would fail at the cast.
				FSharpFunc<Tuple<FootprintType, FSharpList<TItem>, FSharpList<Tuple<FSharpOption<TOrientation>, TItem>>>, FSharpFunc<FSharpList<Tuple<FootprintType, FSharpOption<TOrientation>, TItem>>, FSharpList<TItem>>> fold = (FSharpFunc<Tuple<FootprintType, FSharpList<TItem>, FSharpList<Tuple<FSharpOption<TOrientation>, TItem>>>, FSharpFunc<FSharpList<Tuple<FootprintType, FSharpOption<TOrientation>, TItem>>, FSharpList<TItem>>>)((FSharpTypeFunc)folder.Specialize<TItem>()).Specialize<TOrientation>();
				// InvokeFast passes the state and the list in one call rather than applying them
				// one at a time.
				return FSharpFunc<Tuple<FootprintType, FSharpList<TItem>, FSharpList<Tuple<FSharpOption<TOrientation>, TItem>>>, FSharpList<Tuple<FootprintType, FSharpOption<TOrientation>, TItem>>>.InvokeFast<FSharpList<TItem>>(fold, state, orients);
			}

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public DesignRuleHelpers.SpecializerFactory Factory;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public DesignRuleHelpers.SpecializerWrapper<TOrientation> OuterFactory;
		}

		/// <summary>
		/// Lazy sequence over Footprints. pc is 0 before the first call, 1 while the loop runs, 2
		/// after an item was yielded and 3 once finished.
		/// </summary>
		[Serializable]
		internal sealed class PolarFootprintSequence : GeneratedSequenceBase<Tuple<FootprintType, FSharpOption<double>, CFEngineFootprintPCB>>
		{
			public PolarFootprintSequence(CFEngineObject[] Footprints, IEnumerator<CFEngineObject> @enum, int pc, Tuple<FootprintType, FSharpOption<double>, CFEngineFootprintPCB> current)
			{
				this.Footprints = Footprints;
				this.@enum = @enum;
				this.pc = pc;
				this.current = current;
			}

			public override int GenerateNext(ref IEnumerable<Tuple<FootprintType, FSharpOption<double>, CFEngineFootprintPCB>> next)
			{
				// A return value of 1 means current holds a new item, and 0 means the sequence is
				// exhausted.
				int state = this.pc;
				if (state == 3)
				{
					this.current = null;
					return 0;
				}
				// In state 2 the enumerator already exists, so the loop resumes after the last
				// yielded footprint. State 1 is left behind only when a pass stopped inside the
				// loop by an exception, and a call in that state goes straight to cleanup.
				if (state != 1)
				{
					if (state != 2)
					{
						this.@enum = ((IEnumerable<CFEngineObject>)this.Footprints).GetEnumerator();
						this.pc = 1;
					}
					while (this.@enum.MoveNext())
					{
						// Every element must be a CFEngineFootprintPCB; any other CFEngineObject
						// makes this cast throw.
						CFEngineFootprintPCB footprint = (CFEngineFootprintPCB)this.@enum.Current;
						Tuple<FootprintType, FSharpOption<double>> typeAndOrientation = footprint.GuessPolarFootprintTypeAndOrientation;
						FootprintType footprintType = typeAndOrientation.Item1;
						FSharpOption<double> orientation = typeAndOrientation.Item2;
						// An F# None option is null, so only footprints with a guessed orientation
						// and a type other than NONE are yielded. For example, (NONE, Some 90.0)
						// and (type, None) are both skipped.
						if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<double>>(orientation, null) &&
							!footprintType.Equals(FootprintType.NONE, LanguagePrimitives.GenericEqualityComparer))
						{
							this.pc = 2;
							this.current = new Tuple<FootprintType, FSharpOption<double>, CFEngineFootprintPCB>(footprintType, orientation, footprint);
							return 1;
						}
					}
				}
				// The enumerator is disposed once the array is used up, and pc is set to 3 first
				// so that Close will not dispose it again.
				this.pc = 3;
				LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.@enum);
				this.@enum = null;
				this.pc = 3;
				this.current = null;
				return 0;
			}

			/// <summary>
			/// Disposes a started enumerator and marks the sequence finished. pc is set to 3 before
			/// Dispose, so even if Dispose throws, the loop ends after one pass and the exception
			/// is rethrown afterwards.
			/// </summary>
			public override void Close()
			{
				Exception error = null;
				while (this.pc != 3)
				{
					try
					{
						if (this.pc != 0)
						{
							this.pc = 3;
							LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.@enum);
						}
						this.pc = 3;
						this.current = null;
					}
					catch (Exception ex)
					{
						// Throwables that are not Exceptions arrive wrapped in
						// RuntimeWrappedException, so the wrapped object is taken out and rethrown
						// instead of the wrapper.
						error = ex is RuntimeWrappedException ? (Exception)((RuntimeWrappedException)ex).WrappedException : ex;
					}
				}
				if (error != null)
				{
					throw error;
				}
			}

			/// <summary>
			/// True only in states 1 and 2, while an enumerator may be open, which tells callers
			/// that Close has work to do.
			/// </summary>
			public override bool CheckClose
			{
				get
				{
					switch (this.pc)
					{
					case 0:
					case 3:
						return false;
					default:
						return true;
					}
				}
			}

			public override Tuple<FootprintType, FSharpOption<double>, CFEngineFootprintPCB> LastGenerated
			{
				[DebuggerNonUserCode]
				get
				{
					return this.current;
				}
			}

			[DebuggerNonUserCode]
			public override IEnumerator<Tuple<FootprintType, FSharpOption<double>, CFEngineFootprintPCB>> GetFreshEnumerator()
			{
				// Starts a new copy at pc 0 with no enumerator, so each enumeration walks the
				// array from the start.
				return new DesignRuleHelpers.PolarFootprintSequence(this.Footprints, null, 0, null);
			}

			public CFEngineObject[] Footprints;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public IEnumerator<CFEngineObject> @enum;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public int pc;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Tuple<FootprintType, FSharpOption<double>, CFEngineFootprintPCB> current;
		}

		/// <summary>
		/// Projects the footprint type out of a triple of the shape that PolarFootprintSequence
		/// yields; one shared instance serves every caller.
		/// </summary>
		[Serializable]
		internal sealed class FootprintTypeSelector : FSharpFunc<Tuple<FootprintType, FSharpOption<double>, CFEngineFootprintPCB>, FootprintType>
		{
			[DebuggerNonUserCode]
			internal FootprintTypeSelector()
			{
			}

			public override FootprintType Invoke(Tuple<FootprintType, FSharpOption<double>, CFEngineFootprintPCB> entry)
			{
				return entry.Item1;
			}

			internal static readonly DesignRuleHelpers.FootprintTypeSelector Instance = new DesignRuleHelpers.FootprintTypeSelector();
		}

		/// <summary>
		/// Turns a report about one footprint into the two-footprint form by passing the same
		/// footprint as both members of the pair.
		/// </summary>
		[Serializable]
		internal sealed class SelfPairOrientationAdapter : FSharpFunc<CFEngineFootprintPCB, Unit>
		{
			[DebuggerNonUserCode]
			internal SelfPairOrientationAdapter(FSharpFunc<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>, Unit> AddFootprintsOrientationError)
			{
				this.AddFootprintsOrientationError = AddFootprintsOrientationError;
			}

			public override Unit Invoke(CFEngineFootprintPCB footprint)
			{
				return this.AddFootprintsOrientationError.Invoke(new Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>(footprint, footprint));
			}

			public FSharpFunc<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>, Unit> AddFootprintsOrientationError;
		}

		/// <summary>
		/// Fold step over circles that splits holes into two lists by size. The limits are treated
		/// as diameters while the test uses the radius, hence the halving. With MinHoleImpossibleLT
		/// 0.3, MinHoleForFreeGT 0.5 and DELTA 0.01, a radius of 0.1 (below 0.145) goes to the
		/// first list, 0.2 (below 0.255) goes to the second, and 0.3 goes to neither.
		/// </summary>
		[Serializable]
		internal sealed class CircleHoleClassifier : OptimizedClosures.FSharpFunc<Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>, CFEngineCircle, Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>>
		{
			[DebuggerNonUserCode]
			internal CircleHoleClassifier(CFDesignRuleCheck ruleCheck, double MinHoleImpossibleLT, double MinHoleForFreeGT)
			{
				this.RuleCheck = ruleCheck;
				this.MinHoleImpossibleLT = MinHoleImpossibleLT;
				this.MinHoleForFreeGT = MinHoleForFreeGT;
			}

			public override Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>> Invoke(Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>> state, CFEngineCircle hole)
			{
				FSharpList<CFEngineObject> annulars = state.Item1;
				FSharpList<CFEngineObject> noAnnulars = state.Item2;
				// DELTA narrows the first band and widens the second. A hole of diameter exactly
				// 0.3 therefore lands in the second list, not the first, and one of diameter 0.505
				// still counts for the second.
				if (hole.circle.Radius < (MinHoleImpossibleLT - RuleCheck.DELTA)/2)
				{
					return new Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>(FSharpList<CFEngineObject>.Cons(hole, annulars), noAnnulars);
				}
				if (hole.circle.Radius < (MinHoleForFreeGT + RuleCheck.DELTA)/2)
				{
					return new Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>(annulars, FSharpList<CFEngineObject>.Cons(hole, noAnnulars));
				}
				// Holes at or above the second bound leave both lists unchanged. Cons prepends, so
				// each list ends up in reverse input order.
				return new Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>(annulars, noAnnulars);
			}

			public CFDesignRuleCheck RuleCheck;

			public double MinHoleImpossibleLT;

			public double MinHoleForFreeGT;
		}

		/// <summary>
		/// Same split as CircleHoleClassifier, but GetHoleDiam gives a diameter, so the limits are
		/// used without halving. With the same numbers, diameters below 0.29 go to the first list
		/// and those below 0.51 go to the second.
		/// </summary>
		[Serializable]
		internal sealed class HoleDiameterClassifier : OptimizedClosures.FSharpFunc<Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>, CFEngineHole, Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>>
		{
			[DebuggerNonUserCode]
			internal HoleDiameterClassifier(CFDesignRuleCheck ruleCheck, double MinHoleImpossibleLT, double MinHoleForFreeGT)
			{
				this.RuleCheck = ruleCheck;
				this.MinHoleImpossibleLT = MinHoleImpossibleLT;
				this.MinHoleForFreeGT = MinHoleForFreeGT;
			}

			public override Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>> Invoke(Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>> state, CFEngineHole hole)
			{
				FSharpList<CFEngineObject> annulars = state.Item1;
				FSharpList<CFEngineObject> noAnnulars = state.Item2;
				double holeDiameter = hole.GetHoleDiam;
				// The first test wins, so a hole small enough for both bands is placed only in the
				// first list.
				if (holeDiameter < MinHoleImpossibleLT - RuleCheck.DELTA)
				{
					return new Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>(FSharpList<CFEngineObject>.Cons(hole, annulars), noAnnulars);
				}
				if (holeDiameter < MinHoleForFreeGT + RuleCheck.DELTA)
				{
					return new Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>(annulars, FSharpList<CFEngineObject>.Cons(hole, noAnnulars));
				}
				return new Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>(annulars, noAnnulars);
			}

			public CFDesignRuleCheck RuleCheck;

			public double MinHoleImpossibleLT;

			public double MinHoleForFreeGT;
		}

		/// <summary>
		/// Adapts CFDesignRuleCheck.AddError to a function over a pair of objects. The check id and
		/// message are fixed when the reporter is created, so one instance can report many pairs.
		/// </summary>
		[Serializable]
		internal sealed class ErrorReporter : FSharpFunc<Tuple<CFEngineObject, CFEngineObject>, Unit>
		{
			[DebuggerNonUserCode]
			internal ErrorReporter(CFDesignRuleCheck ruleCheck, int drc_check_id, string message)
			{
				this.RuleCheck = ruleCheck;
				this.drc_check_id = drc_check_id;
				this.message = message;
			}

			public override Unit Invoke(Tuple<CFEngineObject, CFEngineObject> pair)
			{
				CFEngineObject src1 = pair.Item1;
				CFEngineObject src2 = pair.Item2;
				this.RuleCheck.AddError(this.drc_check_id, this.message, src1, src2);
				// null is how the F# unit value is represented.
				return null;
			}

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public CFDesignRuleCheck RuleCheck;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public int drc_check_id;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public string message;
		}

		/// <summary>
		/// Order-blind pair test using F# generic equality: it is true for (A, B) or (B, A). The
		/// constructor takes B before A, so callers must pass their arguments in that order.
		/// </summary>
		[Serializable]
		internal sealed class SymmetricPairMatcher<T> : FSharpFunc<Tuple<T, T>, bool>
		{
			[DebuggerNonUserCode]
			internal SymmetricPairMatcher(T footprintB, T footprintA)
			{
				this.footprintB = footprintB;
				this.footprintA = footprintA;
			}

			public override bool Invoke(Tuple<T, T> pair)
			{
				T first = pair.Item1;
				T second = pair.Item2;
				if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<T>(first, this.footprintA) &&
					LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<T>(second, this.footprintB))
				{
					return true;
				}
				if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<T>(first, this.footprintB))
				{
					return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<T>(second, this.footprintA);
				}
				return false;
			}

			public T footprintB;

			public T footprintA;
		}

		/// <summary>
		/// Type function that hands out a UniquePairAppender for any element type; the shared
		/// instance carries no state.
		/// </summary>
		[Serializable]
		internal sealed class PairListAppenderFactory : FSharpTypeFunc
		{
			[DebuggerNonUserCode]
			internal PairListAppenderFactory()
			{
			}

			[DebuggerNonUserCode]
			public override object Specialize<T>()
			{
				return new DesignRuleHelpers.UniquePairAppender<T>(this);
			}

			internal static readonly DesignRuleHelpers.PairListAppenderFactory Instance = new DesignRuleHelpers.PairListAppenderFactory();
		}

		/// <summary>
		/// Fold step that builds a list of pairs with no duplicates in either order. Each add scans
		/// the whole list, so building from n pairs costs on the order of n squared comparisons.
		/// For example, adding (a, b), then (b, a), then (a, c) leaves [(a, c); (a, b)].
		/// </summary>
		[Serializable]
		internal sealed class UniquePairAppender<T> : OptimizedClosures.FSharpFunc<FSharpList<Tuple<T, T>>, Tuple<T, T>, FSharpList<Tuple<T, T>>>
		{
			[DebuggerNonUserCode]
			internal UniquePairAppender(DesignRuleHelpers.PairListAppenderFactory factory)
			{
				this.Factory = factory;
			}

			public override FSharpList<Tuple<T, T>> Invoke(FSharpList<Tuple<T, T>> result, Tuple<T, T> pair)
			{
				T first = pair.Item1;
				T second = pair.Item2;
				// Passing second, then first, lines up with the matcher's (B, A) parameter order,
				// so it matches both (first, second) and (second, first).
				DesignRuleHelpers.SymmetricPairMatcher<T> matcher = new DesignRuleHelpers.SymmetricPairMatcher<T>(second, first);
				if (ListModule.Exists<Tuple<T, T>>(matcher, result))
				{
					return result;
				}
				return FSharpList<Tuple<T, T>>.Cons(new Tuple<T, T>(first, second), result);
			}

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public DesignRuleHelpers.PairListAppenderFactory Factory;
		}

		/// <summary>
		/// Lazy sequence that yields (Footprint, other footprint) for each object in the cells of
		/// silk_obj that belongs to a different footprint and overlaps silk_obj. pc is 0 before the
		/// first call, 1 between cells, 2 inside a cell's list, 3 just after a yield from inside a
		/// cell, and 4 once finished. The same footprint can be yielded more than once if several
		/// of its objects overlap or share cells.
		/// </summary>
		[Serializable]
		internal sealed class SilkOverlapSequence : GeneratedSequenceBase<Tuple<CFEngineObject, CFEngineObject>>
		{
			public SilkOverlapSequence(CFDesignRuleCheck ruleCheck, CFEngineObject silk_obj, CFEngineObject Footprint, IEnumerator<int> cellEnum, IEnumerator<CFEngineObject> objectEnum, int pc, Tuple<CFEngineObject, CFEngineObject> current)
			{
				this.RuleCheck = ruleCheck;
				this.silk_obj = silk_obj;
				this.Footprint = Footprint;
				this.cellEnum = cellEnum;
				this.objectEnum = objectEnum;
				this.pc = pc;
				this.current = current;
			}

			public override int GenerateNext(ref IEnumerable<Tuple<CFEngineObject, CFEngineObject>> next)
			{
				int state = this.pc;
				if (state == 4)
				{
					this.current = null;
					return 0;
				}
				if (state != 1)
				{
					// States 2 and 3 both resume inside the current cell without fetching a new
					// one. State 3 continues the object enumerator after the last yield. State 2
					// is left only when a pass stopped inside the object loop by an exception, and
					// it skips the rest of that cell.
					bool resumeCell = state == 2 || state == 3;
					bool cellDone = state == 2;
					if (!resumeCell)
					{
						this.cellEnum = ((IEnumerable<int>)this.silk_obj.Cells).GetEnumerator();
						this.pc = 1;
					}
					while (resumeCell || this.cellEnum.MoveNext())
					{
						if (!resumeCell)
						{
							int cell = this.cellEnum.Current;
							// m_SilkCells maps a cell index to that cell's objects. Each cell gets
							// its own enumerator, which is disposed before the next cell starts.
							this.objectEnum = ((IEnumerable<CFEngineObject>)this.RuleCheck.m_SilkCells[cell]).GetEnumerator();
							this.pc = 2;
						}
						resumeCell = false;
						if (!cellDone)
						{
							while (this.objectEnum.MoveNext())
							{
								CFEngineObject ring = this.objectEnum.Current;
								// Only objects whose master is a footprint count, and objects of
								// Footprint itself are skipped, so a footprint is never paired
								// with itself.
								if (ring.master.IsFootprint)
								{
									CFEngineObject FootReference = ring.master;
									if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<CFEngineObject>(FootReference, this.Footprint) &&
										this.RuleCheck.IsOverlapped(this.silk_obj, ring))
									{
										this.pc = 3;
										this.current = new Tuple<CFEngineObject, CFEngineObject>(this.Footprint, FootReference);
										return 1;
									}
								}
							}
						}
						// Reset here so that only the first cell after a state 2 resume is
						// skipped.
						cellDone = false;
						this.pc = 1;
						LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.objectEnum);
						this.objectEnum = null;
					}
				}
				// Reached when all cells are done, or straight away when re-entered in state 1.
				this.pc = 4;
				LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(this.cellEnum);
				this.cellEnum = null;
				this.pc = 4;
				this.current = null;
				return 0;
			}

			/// <summary>
			/// Disposes in reverse order of opening: the object enumerator first in states 2 and 3,
			/// then the cell enumerator. pc moves to 1 before the first Dispose and to 4 before the
			/// second. If the first Dispose throws, the loop comes round once more to dispose the
			/// cell enumerator, and the last exception is rethrown.
			/// </summary>
			public override void Close()
			{
				Exception error = null;
				while (this.pc != 4)
				{
					try
					{
						if (this.pc != 0)
						{
							if (this.pc != 1)
							{
								this.pc = 1;
								LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.objectEnum);
							}
							this.pc = 4;
							LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(this.cellEnum);
						}
						this.pc = 4;
						this.current = null;
					}
					catch (Exception ex)
					{
						error = ex is RuntimeWrappedException ? (Exception)((RuntimeWrappedException)ex).WrappedException : ex;
					}
				}
				if (error != null)
				{
					throw error;
				}
			}

			/// <summary>
			/// Close has work to do only in states 1 to 3.
			/// </summary>
			public override bool CheckClose
			{
				get
				{
					switch (this.pc)
					{
					case 0:
					case 4:
						return false;
					default:
						return true;
					}
				}
			}

			public override Tuple<CFEngineObject, CFEngineObject> LastGenerated
			{
				[DebuggerNonUserCode]
				get
				{
					return this.current;
				}
			}

			[DebuggerNonUserCode]
			public override IEnumerator<Tuple<CFEngineObject, CFEngineObject>> GetFreshEnumerator()
			{
				// Starts a new copy at pc 0 with no enumerators, so each enumeration rereads the
				// cells from the start.
				return new DesignRuleHelpers.SilkOverlapSequence(this.RuleCheck, this.silk_obj, this.Footprint, null, null, 0, null);
			}

			public CFDesignRuleCheck RuleCheck;

			public CFEngineObject silk_obj;

			public CFEngineObject Footprint;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public IEnumerator<int> cellEnum;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public IEnumerator<CFEngineObject> objectEnum;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public int pc;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Tuple<CFEngineObject, CFEngineObject> current;
		}
	}
}
