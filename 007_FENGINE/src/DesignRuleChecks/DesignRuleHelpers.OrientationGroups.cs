/*
 * Finds, within each run of footprint entries of the same FootprintType, the items whose optional
 * orientation key differs from the run's most common key. FootprintOrientResolver walks (type,
 * key, item) triples and gathers adjacent entries of equal type. Each finished run goes to
 * OrientResolution, which sorts by key, folds equal keys into groups (GroupByOrientKey has that
 * shape), puts the largest group first, and hands the groups to the injected
 * LeaveNotUniformlyOriented strategy. OrientAccumulator has the shape of that strategy. The
 * FSharpTypeFunc classes fix TItem and TKey one step at a time and carry the two strategies along.
 * Each run's output is put in front of the items from earlier runs.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Diagnostics;
using FENGINE;

namespace DesignRuleChecks
{
    internal static partial class DesignRuleHelpers
    {
        internal sealed partial class GroupByOrientKey<TKey, TItem> : OptimizedClosures.FSharpFunc<Tuple<FSharpOption<TKey>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>>, FSharpList<Tuple<FSharpOption<TKey>, TItem>>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>>
        {
            /// <summary>
            /// Folds (key, item) pairs into (key, items) groups; the pairs should be sorted by key,
            /// because only adjacent equal keys merge. The loop stands in for recursion: each pass
            /// either adds the head to the open group, or closes that group without consuming the
            /// head. Groups come out newest first, and items inside a group come out in reverse
            /// input order. Example: [(A,x),(A,y),(B,z)] from the empty start gives
            /// [(B,[z]),(A,[y,x])].
            /// </summary>
            public override FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>> Invoke(Tuple<FSharpOption<TKey>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>> state, FSharpList<Tuple<FSharpOption<TKey>, TItem>> footprint_orients)
            {
                while (true)
                {
                    FSharpOption<TKey> currentKey = state.Item1;
                    FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>> groups = state.Item2;
                    FSharpList<TItem> currentItems = state.Item3;
                    // Built on every pass so that both the end case and the key-change case can
                    // return or keep the open group already pushed onto the closed ones.
                    FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>> closedGroups = FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>.Cons(new Tuple<FSharpOption<TKey>, FSharpList<TItem>>(currentKey, currentItems), groups);
                    if (footprint_orients.IsEmpty)
                    {
                        // The open group is still empty only when the input was empty, so an empty
                        // list comes back instead of one group with no items.
                        if (currentItems.IsEmpty)
                        {
                            return FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>.Empty;
                        }
                        return closedGroups;
                    }
                    Tuple<FSharpOption<TKey>, TItem> head = footprint_orients.Head;
                    FSharpOption<TKey> headKey = head.Item1;
                    // The fold starts with no items, so the first pair always opens a group
                    // instead of closing an empty one. A missing key (null) is a key of its own.
                    bool sameGroup = LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(currentKey, headKey)
                        || currentItems.IsEmpty;
                    if (sameGroup)
                    {
                        state = new Tuple<FSharpOption<TKey>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>>(headKey, groups, FSharpList<TItem>.Cons(head.Item2, currentItems));
                        footprint_orients = footprint_orients.Tail;
                    }
                    else
                    {
                        // The head is not consumed here: with the item list now empty, the next
                        // pass takes the head as the first item of the new group.
                        state = new Tuple<FSharpOption<TKey>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>>(headKey, closedGroups, FSharpList<TItem>.Empty);
                    }
                }
            }
        }
        /// <summary>
        /// Type function whose two Specialize steps, first TKey through OrientGroupSpecializer and
        /// then TItem, produce an OrientAccumulator.
        /// </summary>
        [Serializable]
        internal sealed class OrientGroupTypeFunc : FSharpTypeFunc
        {
            [DebuggerNonUserCode]
            internal OrientGroupTypeFunc()
            {
            }
            [DebuggerNonUserCode]
            public override object Specialize<TKey>()
            {
                return new OrientGroupSpecializer<TKey>(this);
            }
            /// <summary>
            /// One shared instance, since the type function holds no state.
            /// </summary>
            internal static readonly OrientGroupTypeFunc Instance = new OrientGroupTypeFunc();
        }
        [Serializable]
        internal sealed class OrientGroupSpecializer<TKey> : FSharpTypeFunc
        {
            /// <summary>
            /// Handed on to each OrientAccumulator this specializer creates.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public OrientGroupTypeFunc Owner;
            [DebuggerNonUserCode]
            internal OrientGroupSpecializer(OrientGroupTypeFunc owner)
            {
                Owner = owner;
            }
            [DebuggerNonUserCode]
            public override object Specialize<TItem>()
            {
                return new OrientAccumulator<TKey, TItem>(Owner, this);
            }
        }
        /// <summary>
        /// Folds a list of groups, ordered largest first, into the items of every group whose key
        /// differs from the kept key. The state is (kept key, collected items), and it starts with
        /// a null key, so the first group sets the kept key and its items are not collected.
        /// Example: [(A,[y,x]),(B,[z]),(C,[w])] gives [w,z].
        /// </summary>
        [Serializable]
        internal sealed class OrientAccumulator<TKey, TItem> : OptimizedClosures.FSharpFunc<Tuple<FSharpOption<TKey>,
        FSharpList<TItem>>,
        FSharpList<Tuple<
            FSharpOption<TKey>, FSharpList<TItem>>>,
        FSharpList<TItem>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public OrientGroupTypeFunc GroupFunc;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public OrientGroupSpecializer<TKey> Specializer;
            [DebuggerNonUserCode]
            internal OrientAccumulator(OrientGroupTypeFunc groupFunc, OrientGroupSpecializer<TKey> specializer)
            {
                GroupFunc = groupFunc;
                Specializer = specializer;
            }
            public override FSharpList<TItem> Invoke(Tuple<FSharpOption<TKey>, FSharpList<TItem>> state, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>> footprint_orients)
            {
                while (true)
                {
                    FSharpOption<TKey> currentKey = state.Item1;
                    FSharpList<TItem> collected = state.Item2;
                    if (footprint_orients.IsEmpty)
                    {
                        return collected;
                    }
                    Tuple<FSharpOption<TKey>, FSharpList<TItem>> group = footprint_orients.Head;
                    FSharpOption<TKey> groupKey = group.Item1;
                    // A None key is null, so if the first group's key is None the kept key stays
                    // null, and the next group is also taken as the kept one.
                    bool sameKey = LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(currentKey, groupKey)
                        || currentKey == null;
                    if (sameKey)
                    {
                        state = new Tuple<FSharpOption<TKey>, FSharpList<TItem>>(groupKey, collected);
                    }
                    else
                    {
                        // Append puts this group's items before those already collected, so later
                        // groups come first in the result.
                        state = new Tuple<FSharpOption<TKey>, FSharpList<TItem>>(currentKey, ListModule.Append(group.Item2, collected));
                    }
                    footprint_orients = footprint_orients.Tail;
                }
            }
        }
        /// <summary>
        /// Sort key for ListModule.SortBy; F# structural comparison orders None before any Some, so
        /// keyless pairs end up together at the front.
        /// </summary>
        [Serializable]
        internal sealed class OptionKeySelector<TKey, TItem> : FSharpFunc<Tuple<FSharpOption<TKey>, TItem>, FSharpOption<TKey>>
        {
            [DebuggerNonUserCode]
            internal OptionKeySelector()
            {
            }
            public override FSharpOption<TKey> Invoke(Tuple<FSharpOption<TKey>, TItem> keyAndItem)
            {
                return keyAndItem.Item1;
            }
            internal static readonly OptionKeySelector<TKey, TItem> Instance = new OptionKeySelector<TKey, TItem>();
        }
        /// <summary>
        /// Negating the length makes the ascending SortBy put the largest group first; SortBy is
        /// stable, so groups of equal size keep their fold order.
        /// </summary>
        [Serializable]
        internal sealed class NegatedLengthKey<TKey, TItem> : FSharpFunc<Tuple<FSharpOption<TKey>,
        FSharpList<TItem>>, int>
        {
            [DebuggerNonUserCode]
            internal NegatedLengthKey()
            {
            }
            public override int Invoke(Tuple<FSharpOption<TKey>, FSharpList<TItem>> group)
            {
                return -ListModule.Length(group.Item2);
            }
            internal static readonly NegatedLengthKey<TKey, TItem> Instance = new NegatedLengthKey<TKey, TItem>();
        }
        /// <summary>
        /// Holds the two strategies and result_all (the items already resolved from earlier runs)
        /// until TKey is known.
        /// </summary>
        [Serializable]
        internal sealed class OrientResolver<TItem> : FSharpTypeFunc
        {
            public FSharpTypeFunc FoldOrients;
            public FSharpTypeFunc LeaveNotUniformlyOriented;
            public FSharpList<TItem> result_all;
            [DebuggerNonUserCode]
            internal OrientResolver(FSharpTypeFunc FoldOrients, FSharpTypeFunc LeaveNotUniformlyOriented, FSharpList<TItem> result_all)
            {
                this.FoldOrients = FoldOrients;
                this.LeaveNotUniformlyOriented = LeaveNotUniformlyOriented;
                this.result_all = result_all;
            }
            [DebuggerNonUserCode]
            public override object Specialize<TKey>()
            {
                return new OrientResolution<TItem, TKey>(FoldOrients, LeaveNotUniformlyOriented, result_all, this);
            }
        }
        [Serializable]
        internal sealed class OrientResolution<TItem, TKey> : FSharpFunc<FSharpList<Tuple<FSharpOption<TKey>, TItem>>, FSharpList<TItem>>
        {
            public FSharpTypeFunc FoldOrients;
            public FSharpTypeFunc LeaveNotUniformlyOriented;
            public FSharpList<TItem> result_all;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public OrientResolver<TItem> Resolver;
            [DebuggerNonUserCode]
            internal OrientResolution(FSharpTypeFunc FoldOrients, FSharpTypeFunc LeaveNotUniformlyOriented, FSharpList<TItem> result_all, OrientResolver<TItem> resolver)
            {
                this.FoldOrients = FoldOrients;
                this.LeaveNotUniformlyOriented = LeaveNotUniformlyOriented;
                this.result_all = result_all;
                Resolver = resolver;
            }
            /// <summary>
            /// Resolves one run of pairs in four steps: sort by key, fold into groups, order the
            /// groups largest first, then let the leave strategy pick items. Those items are placed
            /// before result_all.
            /// </summary>
            public override FSharpList<TItem> Invoke(FSharpList<Tuple<FSharpOption<TKey>, TItem>> footprint_orients)
            {
                OrientResolver<TItem> resolver = Resolver;
                // The fold merges only adjacent equal keys, so without this sort the keys A, B, A
                // would give two separate A groups.
                FSharpList<Tuple<FSharpOption<TKey>, TItem>> sortedByKey = ListModule.SortBy(OptionKeySelector<TKey, TItem>.Instance, footprint_orients);

                // The strategy is specialized for TKey, then TItem, and cast to the curried shape
                // used here; a strategy of another shape fails the cast with InvalidCastException.
                FSharpFunc<Tuple<FSharpOption<TKey>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>>, FSharpFunc<FSharpList<Tuple<FSharpOption<TKey>, TItem>>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>>> fold =
                    (FSharpFunc<Tuple<FSharpOption<TKey>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>>, FSharpFunc<FSharpList<Tuple<FSharpOption<TKey>, TItem>>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>>>)((FSharpTypeFunc)resolver.FoldOrients.Specialize<TKey>()).Specialize<TItem>();
                // The start state is a null (None) key, no groups and no open items; the fold
                // reads that as no group open yet.
                Tuple<FSharpOption<TKey>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>> foldStart =
                    new Tuple<FSharpOption<TKey>, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>>(null, FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>.Empty, FSharpList<TItem>.Empty);
                FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>> groups = fold.Invoke(foldStart).Invoke(sortedByKey);

                FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>> largestFirst = ListModule.SortBy(NegatedLengthKey<TKey, TItem>.Instance, groups);

                FSharpFunc<Tuple<FSharpOption<TKey>, FSharpList<TItem>>, FSharpFunc<FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>>> leave =
                    (FSharpFunc<Tuple<FSharpOption<TKey>, FSharpList<TItem>>, FSharpFunc<FSharpList<Tuple<FSharpOption<TKey>, FSharpList<TItem>>>, FSharpList<TItem>>>)((FSharpTypeFunc)resolver.LeaveNotUniformlyOriented.Specialize<TKey>()).Specialize<TItem>();
                // The null key lets the leave strategy take its kept key from the first, largest
                // group.
                Tuple<FSharpOption<TKey>, FSharpList<TItem>> leaveStart = new Tuple<FSharpOption<TKey>, FSharpList<TItem>>(null, FSharpList<TItem>.Empty);
                // Example: pairs [(A,x),(B,z),(A,y)] sort to A,A,B, fold to [(B,[z]),(A,[y,x])],
                // reorder to A first, and with OrientAccumulator yield [z] followed by result_all.
                return ListModule.Append(leave.Invoke(leaveStart).Invoke(largestFirst), resolver.result_all);
            }
        }
        /// <summary>
        /// Holds the two strategies; Specialize fixes TItem through OrientFoldPairSpecializer,
        /// whose own Specialize fixes TKey.
        /// </summary>
        [Serializable]
        internal sealed class OrientFoldPair : FSharpTypeFunc
        {
            public FSharpTypeFunc FoldOrients;
            public FSharpTypeFunc LeaveNotUniformlyOriented;
            [DebuggerNonUserCode]
            internal OrientFoldPair(FSharpTypeFunc FoldOrients, FSharpTypeFunc LeaveNotUniformlyOriented)
            {
                this.FoldOrients = FoldOrients;
                this.LeaveNotUniformlyOriented = LeaveNotUniformlyOriented;
            }
            [DebuggerNonUserCode]
            public override object Specialize<TItem>()
            {
                return new OrientFoldPairSpecializer<TItem>(FoldOrients, LeaveNotUniformlyOriented, this);
            }
        }
        [Serializable]
        internal sealed class OrientFoldPairSpecializer<TItem> : FSharpTypeFunc
        {
            public FSharpTypeFunc FoldOrients;
            public FSharpTypeFunc LeaveNotUniformlyOriented;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public OrientFoldPair Strategies;
            [DebuggerNonUserCode]
            internal OrientFoldPairSpecializer(FSharpTypeFunc FoldOrients, FSharpTypeFunc LeaveNotUniformlyOriented, OrientFoldPair strategies)
            {
                this.FoldOrients = FoldOrients;
                this.LeaveNotUniformlyOriented = LeaveNotUniformlyOriented;
                Strategies = strategies;
            }
            [DebuggerNonUserCode]
            public override object Specialize<TKey>()
            {
                // The OrientFoldPair passed here is where FootprintOrientResolver reads the
                // strategies from.
                return new FootprintOrientResolver<TItem, TKey>(FoldOrients, LeaveNotUniformlyOriented, Strategies, this);
            }
        }
        /// <summary>
        /// Splits triples into runs of adjacent equal FootprintType and resolves each run through
        /// OrientResolution, passing the result so far along. Nothing sorts the triples by type
        /// here, so same-type entries that are not adjacent form separate runs. State is (current
        /// type, result so far, pending pairs of the open run).
        /// </summary>
        [Serializable]
        internal sealed class FootprintOrientResolver<TItem, TKey> : OptimizedClosures.FSharpFunc<Tuple<FootprintType,
        FSharpList<TItem>,
        FSharpList<Tuple<FSharpOption<TKey>, TItem>>>,
        FSharpList<Tuple<FootprintType, FSharpOption<TKey>, TItem>>,
        FSharpList<TItem>>
        {

            public FSharpTypeFunc FoldOrients;
            public FSharpTypeFunc LeaveNotUniformlyOriented;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public OrientFoldPair Strategies;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public OrientFoldPairSpecializer<TItem> Specializer;
            [DebuggerNonUserCode]
            internal FootprintOrientResolver(FSharpTypeFunc FoldOrients, FSharpTypeFunc LeaveNotUniformlyOriented, OrientFoldPair strategies, OrientFoldPairSpecializer<TItem> specializer)
            {
                this.FoldOrients = FoldOrients;
                this.LeaveNotUniformlyOriented = LeaveNotUniformlyOriented;
                Strategies = strategies;
                Specializer = specializer;
            }
            public override FSharpList<TItem> Invoke(Tuple<FootprintType, FSharpList<TItem>, FSharpList<Tuple<FSharpOption<TKey>, TItem>>> state, FSharpList<Tuple<FootprintType, FSharpOption<TKey>, TItem>> orients)
            {
                // The strategies come from the specializer's OrientFoldPair, not from this
                // instance's FoldOrients and LeaveNotUniformlyOriented fields.
                OrientFoldPair strategies = Specializer.Strategies;
                while (true)
                {
                    FootprintType currentType = state.Item1;
                    FSharpList<TItem> result = state.Item2;
                    FSharpList<Tuple<FSharpOption<TKey>, TItem>> pending = state.Item3;
                    // A new resolver on every pass captures the current result, so the run
                    // resolved next puts its items in front of it.
                    FSharpTypeFunc resolver = new OrientResolver<TItem>(strategies.FoldOrients, strategies.LeaveNotUniformlyOriented, result);
                    if (orients.IsEmpty)
                    {
                        // Pending is empty here only when the input was empty, since a type change
                        // is always followed by consuming the head.
                        if (pending.IsEmpty)
                        {
                            return FSharpList<TItem>.Empty;
                        }
                        return ((FSharpFunc<FSharpList<Tuple<FSharpOption<TKey>, TItem>>, FSharpList<TItem>>)resolver.Specialize<TKey>()).Invoke(pending);
                    }
                    Tuple<FootprintType, FSharpOption<TKey>, TItem> head = orients.Head;
                    FootprintType headType = head.Item1;
                    // FootprintType.NONE as the current type, which is the start state, matches
                    // any head, so the first triple opens the first run.
                    bool sameType = headType.Equals(currentType, LanguagePrimitives.GenericEqualityComparer)
                        || currentType.Equals(FootprintType.NONE, LanguagePrimitives.GenericEqualityComparer);
                    if (sameType)
                    {
                        // Pending is built in reverse, but OrientResolution sorts it by key before
                        // grouping, so only the order among pairs with equal keys is affected.
                        state = new Tuple<FootprintType, FSharpList<TItem>, FSharpList<Tuple<FSharpOption<TKey>, TItem>>>(headType, result, FSharpList<Tuple<FSharpOption<TKey>, TItem>>.Cons(new Tuple<FSharpOption<TKey>, TItem>(head.Item2, head.Item3), pending));
                        orients = orients.Tail;
                    }
                    else
                    {
                        // On a type change the finished run is resolved now, and the head stays
                        // for the next pass, where its type equals the new current type and it
                        // starts a run.
                        FSharpList<TItem> resolved = ((FSharpFunc<FSharpList<Tuple<FSharpOption<TKey>, TItem>>, FSharpList<TItem>>)resolver.Specialize<TKey>()).Invoke(pending);
                        state = new Tuple<FootprintType, FSharpList<TItem>, FSharpList<Tuple<FSharpOption<TKey>, TItem>>>(headType, resolved, FSharpList<Tuple<FSharpOption<TKey>, TItem>>.Empty);
                    }
                }
            }
        }
        [Serializable]
        internal sealed partial class SpecializerFactory : FSharpTypeFunc
        {
            [DebuggerNonUserCode]
            internal SpecializerFactory()
            {
            }
        }
    }
}
