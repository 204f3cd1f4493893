/*
 * Helper closures for design rule checks. FarSegmentFilter is a fold step that keeps board objects
 * whose value, folded by BoundRectDistance over the BoardRect.points corners, is above
 * distance_limit. DupePairCollector repeatedly folds DupeNameGrouper over a shrinking footprint
 * list and collects pairs of footprints that share a non-empty GetNameUpperClear value. The
 * curried reporter classes adapt a function taking check id, message and a CFEngineObject pair
 * into one that takes footprint pairs; DrcErrorSink and DrcErrorSinkHandle have that function's
 * shape and end in CFDesignRuleCheck.AddError. FootprintSequence enumerates a CFEngineObject array
 * as footprints, and GroupFoldStep and GroupFoldState build GroupByOrientKey closures for chosen
 * key and item types.
 */
namespace DesignRuleChecks {
    using System;
    using System.Collections.Generic;
    using FENGINE;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Core.CompilerServices;

    internal static partial class DesignRuleHelpers {
        internal sealed partial class FarSegmentFilter : OptimizedClosures.FSharpFunc<FSharpList<CFEngineObject>, CFEngineObject, FSharpList<CFEngineObject>> {
            /// <summary>
            /// Fold step whose accumulator is the list of objects kept so far. It returns that list
            /// untouched when obj is already listed or not far enough, and otherwise returns it
            /// with obj prepended, so the kept objects end up in reverse order of visiting.
            /// Deriving from the two-argument OptimizedClosures type lets ListModule.Fold call this
            /// Invoke directly, without building a partial closure for each element.
            /// </summary>
            public override FSharpList<CFEngineObject> Invoke(FSharpList<CFEngineObject> far_away_segments, CFEngineObject obj) {
                // F# lists are immutable, so handing back this same reference means the
                // accumulator is unchanged.
                Microsoft.FSharp.Collections.FSharpList<FENGINE.CFEngineObject> unchanged = far_away_segments;
                // Seed for the corner fold, also given to BoundRectDistance. If BoardRect.points
                // were empty the fold would return -1 as it is, and obj would be kept only if
                // distance_limit were below -1.
                double start_distance = -1d;
                Boolean already_listed;
                // The membership fold starts from false over the current list. A true result
                // returns at once, so no corner distance is worked out for an object that is
                // already listed.
                already_listed = Microsoft.FSharp.Collections.ListModule.Fold<CFEngineObject, Boolean>(
                    new DesignRuleHelpers.ContainsObject(obj), false, far_away_segments
                );
                if (already_listed) {
                    return unchanged;
                }
                // Curried folder, applied as accumulator and then corner, that BoundRectDistance
                // builds around obj and the seed.
                Microsoft.FSharp.Core.FSharpFunc<double, Microsoft.FSharp.Core.FSharpFunc<Tuple<double, double>, double>> distance_folder = 
                    new DesignRuleHelpers.BoundRectDistance(obj, start_distance);
                double distance;
                // Corner points are (x, y) pairs of doubles.
                Microsoft.FSharp.Collections.FSharpList<Tuple<double, double>> corners = BoardRect.points;
                distance = Microsoft.FSharp.Collections.ListModule
                    .Fold<Tuple<Double, Double>, Double>(distance_folder, start_distance, corners);
                // The comparison is strict: a distance exactly equal to distance_limit leaves obj
                // out.
                if (distance > distance_limit) {
                    return Microsoft.FSharp.Collections.FSharpList<CFEngineObject>.Cons(obj, far_away_segments);
                }
                return unchanged;
            }
        }

        /// <summary>
        /// Three-argument closure that splits the object pair and passes check id, message and both
        /// objects to AddError. Its curried form matches the Inner type expected by
        /// NameReporterCurried and DupeNameReporterCurried.
        /// </summary>
        [System.Serializable]
        internal sealed class DrcErrorSink : OptimizedClosures.FSharpFunc<int, String, Tuple<CFEngineObject, CFEngineObject>, Unit> {
            /// <summary>
            /// Check instance that receives every reported error; it is set once by the
            /// constructor.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FENGINE.CFDesignRuleCheck DrcChecker;

            [System.Diagnostics.DebuggerNonUserCode]
            internal DrcErrorSink(FENGINE.CFDesignRuleCheck checker) {
                DrcChecker = checker;
            }

            public override Microsoft.FSharp.Core.Unit Invoke(
                int drc_check_id, String message, Tuple<CFEngineObject, CFEngineObject> pair
            ) {
                FENGINE.CFEngineObject first = pair.Item1;
                FENGINE.CFEngineObject second = pair.Item2;
                DrcChecker.AddError(drc_check_id, message, first, second);
                // Null is how the F# unit value is represented, so callers get unit back.
                return null;
            }
        }

        /// <summary>
        /// Takes a pair of footprints and forwards it to Inner as a pair of CFEngineObject values.
        /// This lets a reporter written for general objects be used on footprint pairs.
        /// </summary>
        [System.Serializable]
        internal sealed class FootprintPairToObjectAdapter :
            FSharpFunc<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>, Unit> {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<Tuple<FENGINE.CFEngineObject, FENGINE.CFEngineObject>, Unit> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal FootprintPairToObjectAdapter(FSharpFunc<Tuple<FENGINE.CFEngineObject, FENGINE.CFEngineObject>, Microsoft.FSharp.Core.Unit> inner) {
                this.Inner = inner;
            }

            public override Unit Invoke(Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB> pair) {
                FENGINE.CFEngineFootprintPCB first = pair.Item1;
                FENGINE.CFEngineFootprintPCB second = pair.Item2;
                // A new tuple is needed because Tuple of footprints is not a Tuple of
                // CFEngineObject, even though each item converts by an implicit upcast.
                return Inner.Invoke(new Tuple<CFEngineObject, CFEngineObject>(first, second));
            }
        }

        /// <summary>
        /// Second stage of the curried reporter. It applies Inner to the message and wraps the
        /// resulting object-pair function so that it accepts footprint pairs.
        /// </summary>
        [System.Serializable]
        internal sealed class NameReporterPartial :
            FSharpFunc<string,
            FSharpFunc<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>, Unit>> {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<Tuple<FENGINE.CFEngineObject, FENGINE.CFEngineObject>, Unit>> 
                Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal NameReporterPartial(
                FSharpFunc<string, FSharpFunc<Tuple<CFEngineObject, CFEngineObject>, Unit>> inner
            ) {
                this.Inner = inner;
            }

            public override FSharpFunc<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>, Unit>
                Invoke(string message) {
                // Inner has already received the check id at this point, so applying the message
                // leaves only the pair argument.
                FSharpFunc<Tuple<FENGINE.CFEngineObject, FENGINE.CFEngineObject>, Unit> reporter =
                    Inner.Invoke(message);
                return
                    new FootprintPairToObjectAdapter(reporter);
            }
        }

        /// <summary>
        /// First stage of the curried reporter chain. Applying a check id to Inner gives a message
        /// stage, which is wrapped in NameReporterPartial. The full chain is id, then message, then
        /// footprint pair, ending in Inner with the footprints upcast.
        /// </summary>
        [System.Serializable]
        internal sealed class NameReporterCurried :
            FSharpFunc<int,
            FSharpFunc<string,
            FSharpFunc<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>, Unit>>> {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, FSharpFunc<Tuple<CFEngineObject, CFEngineObject>, Unit>>> 
                Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal NameReporterCurried(
                FSharpFunc<int, FSharpFunc<string, FSharpFunc<Tuple<CFEngineObject, CFEngineObject>, Unit>>>
                inner
            ) {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>, Unit>>
                Invoke(int drc_check_id) {
                // Partial application: only the check id is fixed here; the message and pair come
                // through later Invoke calls.
                FSharpFunc<string, FSharpFunc<Tuple<CFEngineObject, CFEngineObject>, Unit>>
                    reporter = Inner.Invoke(drc_check_id);
                return
                    new NameReporterPartial(reporter);
            }
        }

        /// <summary>
        /// Fold step for one round of duplicate search, with state (same_name, others). The first
        /// footprint becomes the head in same_name and is kept out of others. The first later
        /// footprint with the same non-empty name joins same_name. Every footprint other than the
        /// head goes into others, prepended, so others ends reversed and is one element shorter
        /// than the input.
        /// </summary>
        [System.Serializable]
        internal sealed class DupeNameGrouper : OptimizedClosures.FSharpFunc<Tuple<FSharpList<CFEngineFootprintPCB>, FSharpList<CFEngineFootprintPCB>>,
            CFEngineFootprintPCB, Tuple<FSharpList<CFEngineFootprintPCB>, FSharpList<CFEngineFootprintPCB>>> {
            [System.Diagnostics.DebuggerNonUserCode]
            internal DupeNameGrouper() {
            }

            public override Tuple<FSharpList<CFEngineFootprintPCB>, FSharpList<CFEngineFootprintPCB>> Invoke(
                Tuple<FSharpList<CFEngineFootprintPCB>, FSharpList<CFEngineFootprintPCB>> state, CFEngineFootprintPCB footprint
            ) {
                FSharpList<CFEngineFootprintPCB> same_name = state.Item1;
                FSharpList<CFEngineFootprintPCB> others = state.Item2;
                // An empty same_name means this is the first footprint of the round, and it
                // becomes the head it is compared against.
                if (same_name.Equals(FSharpList<CFEngineFootprintPCB>.Empty, LanguagePrimitives.GenericEqualityComparer)) {
                    return new Tuple<FSharpList<CFEngineFootprintPCB>, FSharpList<CFEngineFootprintPCB>>(
                        FSharpList<CFEngineFootprintPCB>.Cons(footprint, same_name), others);
                }
                // Names are compared through GetNameUpperClear with ordinal string equality.
                string name = footprint.GetNameUpperClear;
                string first_name = same_name[0].GetNameUpperClear;
                bool names_match;
                // Matching is only tried while the head is alone. Once one match has joined,
                // same_name has two entries and later footprints with the same name fall through
                // to others in this round.
                if (ListModule.Length<CFEngineFootprintPCB>(same_name) == 1) {
                    names_match = string.Equals(name, first_name);
                } else {
                    names_match = false;
                }
                bool is_dupe;
                if (names_match) {
                    // An empty head name never counts as a duplicate, so unnamed footprints are
                    // never paired.
                    is_dupe = !string.Equals(first_name, "");
                } else {
                    is_dupe = false;
                }
                // The match is put into others as well as same_name, so it becomes a head in a
                // later round. Example with a, b and c all named X: this round yields same_name
                // [b, a] and others [c, b]; the next round over [c, b] yields [b, c], so both
                // pairs are found.
                if (is_dupe) {
                    return new Tuple<FSharpList<CFEngineFootprintPCB>, FSharpList<CFEngineFootprintPCB>>(
                        FSharpList<CFEngineFootprintPCB>.Cons(footprint, same_name),
                        FSharpList<CFEngineFootprintPCB>.Cons(footprint, others));
                }
                // Footprints that do not match, or that arrive after a match, stay only in others
                // for the next round.
                return new Tuple<FSharpList<CFEngineFootprintPCB>, FSharpList<CFEngineFootprintPCB>>(
                    same_name, FSharpList<CFEngineFootprintPCB>.Cons(footprint, others));
            }
            /// <summary>
            /// Shared instance; the grouper holds no state of its own, so one object serves every
            /// fold.
            /// </summary>
            internal static readonly DupeNameGrouper Instance = new DupeNameGrouper();
        }

        /// <summary>
        /// Collects duplicate-name pairs by running DupeNameGrouper rounds until fewer than two
        /// footprints remain. It is a fold step with (footprint list, pairs so far) and returns the
        /// finished pair list.
        /// </summary>
        [System.Serializable]
        internal sealed class DupePairCollector :
            OptimizedClosures.FSharpFunc<FSharpList<CFEngineFootprintPCB>,
            FSharpList<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>>,
            FSharpList<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>>>
                {
            [System.Diagnostics.DebuggerNonUserCode]
            internal DupePairCollector() {
            }

            public override FSharpList<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>> Invoke(
                FSharpList<CFEngineFootprintPCB> curr_footprints, FSharpList<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>> dupes
            ) {
                // The loop rebinds curr_footprints and dupes in place of a recursive call, so long
                // lists do not deepen the stack.
                while (true) {
                    FSharpFunc<Tuple<FSharpList<CFEngineFootprintPCB>, FSharpList<CFEngineFootprintPCB>>, FSharpFunc<CFEngineFootprintPCB, Tuple<FSharpList<CFEngineFootprintPCB>, FSharpList<CFEngineFootprintPCB>>>> grouper =
                        DesignRuleHelpers.DupeNameGrouper.Instance;
                    // With zero or one footprint left there is nothing to pair, so the pairs found
                    // so far are the result.
                    if (Microsoft.FSharp.Collections.ListModule.Length<CFEngineFootprintPCB>(curr_footprints) < 2) {
                        return dupes;
                    }
                    Tuple<Microsoft.FSharp.Collections.FSharpList<CFEngineFootprintPCB>, Microsoft.FSharp.Collections.FSharpList<CFEngineFootprintPCB>> split;
                    // Each round starts from two empty lists, so the first footprint of
                    // curr_footprints becomes the head.
                    split = Microsoft.FSharp.Collections.ListModule.Fold<CFEngineFootprintPCB, Tuple<Microsoft.FSharp.Collections.FSharpList<CFEngineFootprintPCB>, Microsoft.FSharp.Collections.FSharpList<CFEngineFootprintPCB>>>(
                        grouper,
                        new Tuple<Microsoft.FSharp.Collections.FSharpList<CFEngineFootprintPCB>, Microsoft.FSharp.Collections.FSharpList<CFEngineFootprintPCB>>(
                            Microsoft.FSharp.Collections.FSharpList<CFEngineFootprintPCB>.Empty,
                            Microsoft.FSharp.Collections.FSharpList<CFEngineFootprintPCB>.Empty
                        ),
                        curr_footprints
                    );
                    Microsoft.FSharp.Collections.FSharpList<CFEngineFootprintPCB> others = split.Item2;
                    Microsoft.FSharp.Collections.FSharpList<CFEngineFootprintPCB> same_name = split.Item1;
                    // A length of 2 means the head found a match. The pair is stored as (match,
                    // head), because the match was prepended onto same_name. New pairs are
                    // prepended to dupes, so later rounds come first.
                    if (Microsoft.FSharp.Collections.ListModule.Length<CFEngineFootprintPCB>(same_name) == 2) {
                        dupes = FSharpList<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>>
                            .Cons(new Tuple<CFEngineFootprintPCB,
                                CFEngineFootprintPCB>(same_name[0], same_name[1]), dupes);
                        // Both branches continue with others, which never holds the head and so is
                        // one shorter. For n footprints the loop ends after at most n - 1 rounds,
                        // and each footprint is a head at most once.
                        curr_footprints = others;
                    } else {
                        curr_footprints = others;
                    }
                }
            }

            /// <summary>
            /// Shared instance; no per-call state is kept on the object.
            /// </summary>
            internal static readonly DupePairCollector Instance = new DupePairCollector();
        }

        /// <summary>
        /// Sequence state machine that walks the Footprints array and yields each element as a
        /// CFEngineFootprintPCB. GenerateNext moves through the states, Close and CheckClose handle
        /// early disposal, and GetFreshEnumerator restarts from state 0.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Closure)]
        [System.Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        [System.Runtime.CompilerServices.SpecialName]
        internal sealed class FootprintSequence :
            GeneratedSequenceBase<CFEngineFootprintPCB> {
            /// <summary>
            /// The array is kept by reference and passed to every fresh enumerator, so all
            /// enumerations read the same array.
            /// </summary>
            public FENGINE.CFEngineObject[] Footprints;

            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public IEnumerator<FENGINE.CFEngineObject> @enum;

            /// <summary>
            /// State 0 means not started, 1 means the enumerator was just created, 2 means an item
            /// was yielded, and 3 means finished and disposed.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public int StateCode;

            /// <summary>
            /// Last yielded footprint, returned by LastGenerated; it is reset to null when the
            /// sequence ends or is closed.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public CFEngineFootprintPCB current;

            public FootprintSequence(FENGINE.CFEngineObject[] Footprints, IEnumerator<FENGINE.CFEngineObject> @enum, int stateCode,
                CFEngineFootprintPCB current) {
                this.Footprints = Footprints;
                this.@enum = @enum;
                this.StateCode = stateCode;
                this.current = current;
            }

            /// <summary>
            /// Returns 1 when a footprint has been stored in current and 0 when the sequence has
            /// ended; the ref argument is never assigned.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<FENGINE.CFEngineFootprintPCB> next) {
                // States 1 and 3 skip advancing and go straight to the ending branch; state 1 is
                // set after this test, so a normal first call still advances.
                bool advance = StateCode != 1 && StateCode != 3;
                // Only state 0 creates the enumerator, so later calls in state 2 go on from where
                // the last MoveNext left off.
                if (advance && StateCode != 2) {
                    @enum = ((IEnumerable<FENGINE.CFEngineObject>)Footprints).GetEnumerator();
                    StateCode = 1;
                }
                // When MoveNext returns false, control falls through to the ending branch below,
                // which disposes the enumerator.
                if (advance && @enum.MoveNext()) {
                    FENGINE.CFEngineObject item = @enum.Current;
                    // Generic unbox of each array element, which throws if a non-null element is
                    // not a CFEngineFootprintPCB.
                    FENGINE.CFEngineFootprintPCB footprint = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<FENGINE.CFEngineFootprintPCB>(item);
                    StateCode = 2;
                    current = footprint;
                    return 1;
                }
                // The state 3 check means the enumerator is disposed only once, even if
                // GenerateNext is called again after the end.
                if (StateCode != 3) {
                    StateCode = 3;
                    Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<FENGINE.CFEngineObject>>(@enum);
                    @enum = null;
                    StateCode = 3;
                }
                // Once the sequence has ended, LastGenerated returns null.
                current = null;
                return 0;
            }

            /// <summary>
            /// Moves the machine to state 3, disposing the enumerator when one may exist. An
            /// exception from disposal is caught, the loop runs again to reach state 3, and the
            /// last exception caught is rethrown at the end.
            /// </summary>
            public override void Close() {
                System.Exception error = null;
                while (StateCode != 3) {
                    try {
                        // State 0 never created an enumerator, so it goes to state 3 without
                        // disposing anything.
                        if (StateCode != 0) {
                            StateCode = 3;
                            Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<FENGINE.CFEngineObject>>(@enum);
                        }
                        StateCode = 3;
                        current = null;
                    }
                    catch (System.Exception ex) {
                        // Only the last exception is kept; an earlier one is replaced if another
                        // is thrown on a later pass.
                        error = ex;
                    }
                }
                if (error != null) {
                    throw error;
                }
            }

            /// <summary>
            /// Returns true only in states 1 and 2 (and any other value), where an enumerator may
            /// be live and Close has work to do.
            /// </summary>
            public override bool CheckClose {
                get {
                    switch (StateCode) {
                        case 0: case 3: return false;
                        case 1: return true;
                        case 2: break;
                    }
                    return true;
                }
            }

            /// <summary>
            /// Value stored by the latest successful GenerateNext, or null before the first one and
            /// after the end.
            /// </summary>
            public override CFEngineFootprintPCB LastGenerated {
                [System.Diagnostics.DebuggerNonUserCode]
                get {
                    return current;
                }
            }

            /// <summary>
            /// Each new enumeration starts in state 0 with no enumerator, so it begins again from
            /// the start of the same array.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode]
            public override IEnumerator<CFEngineFootprintPCB> GetFreshEnumerator() {
                return new FootprintSequence(Footprints, null, 0, null);
            }
        }

        /// <summary>
        /// Forwards each duplicate footprint pair to the stored reporting function and returns its
        /// unit result.
        /// </summary>
        [System.Serializable]
        internal sealed class DupeNameErrorHandler :
            FSharpFunc<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>, Unit> {

            [System.Diagnostics.DebuggerNonUserCode]
            internal DupeNameErrorHandler(
                FSharpFunc<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>, Unit>
                    AddFootprintsDupeNamesError
            ) {
                this.AddFootprintsDupeNamesError = AddFootprintsDupeNamesError;
            }

            public override Unit Invoke(Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB> dupe) {
                return AddFootprintsDupeNamesError.Invoke(dupe);
            }

            /// <summary>
            /// Reporting function applied to every pair; it is set only by the constructor.
            /// </summary>
            public FSharpFunc<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>, Unit> AddFootprintsDupeNamesError;
        }

        /// <summary>
        /// Same behavior as DrcErrorSink: it splits the pair and calls AddError on DrcChecker with
        /// the check id and message.
        /// </summary>
        [System.Serializable]
        internal sealed class DrcErrorSinkHandle : 
            OptimizedClosures.FSharpFunc<int, String, Tuple<CFEngineObject, CFEngineObject>, Unit> {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FENGINE.CFDesignRuleCheck DrcChecker;

            [System.Diagnostics.DebuggerNonUserCode]
            internal DrcErrorSinkHandle(FENGINE.CFDesignRuleCheck checker) {
                DrcChecker = checker;
            }

            public override Unit Invoke(
                int drc_check_id, String message, Tuple<CFEngineObject, CFEngineObject> pair
            ) {
                FENGINE.CFEngineObject first = pair.Item1;
                FENGINE.CFEngineObject second = pair.Item2;
                DrcChecker.AddError(drc_check_id, message, first, second);
                return null;
            }
        }

        /// <summary>
        /// Same behavior as FootprintPairToObjectAdapter: it rebuilds a footprint pair as a
        /// CFEngineObject pair and passes it to Inner.
        /// </summary>
        [System.Serializable]
        internal sealed class FootprintPairToObjectBinder :
            FSharpFunc<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>, Unit> {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<Tuple<CFEngineObject, CFEngineObject>, Unit> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal FootprintPairToObjectBinder(FSharpFunc<Tuple<CFEngineObject, CFEngineObject>, Unit> inner) {
                this.Inner = inner;
            }

            public override Unit Invoke(Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB> pair) {
                CFEngineFootprintPCB first = pair.Item1;
                CFEngineFootprintPCB second = pair.Item2;
                return Inner.Invoke(new Tuple<CFEngineObject, CFEngineObject>(first, second));
            }
        }

        /// <summary>
        /// Message stage of the DupeName reporter chain; it wraps the function left after applying
        /// the message in FootprintPairToObjectBinder.
        /// </summary>
        [System.Serializable]
        internal sealed class DupeNameReporterPartial :
            FSharpFunc<String,
            FSharpFunc<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>, Unit>> {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<String, FSharpFunc<Tuple<CFEngineObject, CFEngineObject>, Unit>> 
                Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal DupeNameReporterPartial(FSharpFunc<string, FSharpFunc<Tuple<CFEngineObject, CFEngineObject>, Unit>> inner) {
                this.Inner = inner;
            }

            public override FSharpFunc<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>, Unit>
                Invoke(String message) {
                FSharpFunc<Tuple<CFEngineObject, CFEngineObject>, Unit> reporter = Inner.Invoke(message);
                return new FootprintPairToObjectBinder(reporter);
            }
        }

        /// <summary>
        /// Check-id stage of the DupeName reporter chain. Applying an id to Inner gives a message
        /// stage, which is wrapped in DupeNameReporterPartial so the final argument can be a
        /// footprint pair.
        /// </summary>
        [System.Serializable]
        internal sealed class DupeNameReporterCurried :
        FSharpFunc<int,
        FSharpFunc<string,
        FSharpFunc<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>, Unit>>> {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<String, FSharpFunc<Tuple<CFEngineObject, CFEngineObject>, Unit>>> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal DupeNameReporterCurried(
                FSharpFunc<int, FSharpFunc<String, FSharpFunc<Tuple<CFEngineObject, CFEngineObject>, Unit>>>
                inner
            ) {
                this.Inner = inner;
            }

            public override FSharpFunc<String, FSharpFunc<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>, Unit>>
                Invoke(int drc_check_id) {
                FSharpFunc<string, FSharpFunc<Tuple<CFEngineObject, CFEngineObject>, Unit>> reporter = Inner.Invoke(drc_check_id);
                return new DupeNameReporterPartial(reporter);
            }
        }

        /// <summary>
        /// Generic type function, first stage: fixing TKey gives a GroupFoldState, and fixing TItem
        /// on that gives the GroupByOrientKey closure.
        /// </summary>
        [System.Serializable]
        internal sealed class GroupFoldStep : FSharpTypeFunc {
            [System.Diagnostics.DebuggerNonUserCode]
            internal GroupFoldStep() {
            }

            [System.Diagnostics.DebuggerNonUserCode]
            public override object Specialize<TKey>() {
                // The root is passed along so the final closure can reach it.
                return new GroupFoldState<TKey>(this);
            }

            /// <summary>
            /// Shared root instance; it holds no state.
            /// </summary>
            internal static readonly GroupFoldStep Instance = new GroupFoldStep();
        }

        /// <summary>
        /// Second stage of the type function, holding the root with TKey already fixed.
        /// </summary>
        [System.Serializable]
        internal sealed class GroupFoldState<TKey> : FSharpTypeFunc {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public GroupFoldStep Root;

            [System.Diagnostics.DebuggerNonUserCode]
            internal GroupFoldState(GroupFoldStep root) {
                Root = root;
            }

            [System.Diagnostics.DebuggerNonUserCode]
            public override object Specialize<TItem>() {
                // Both generic types are now fixed, so the closure receives the root and this
                // stage as its context.
                return new GroupByOrientKey<TKey, TItem>(Root, this);
            }
        }

        [System.Serializable]
        internal
        sealed partial class GroupByOrientKey<TKey, TItem> :
            OptimizedClosures.FSharpFunc<Tuple<FSharpOption<TKey>, Microsoft.FSharp.Collections.
            FSharpList<Tuple<FSharpOption<TKey>, Microsoft.FSharp.Collections.
            FSharpList<TItem>>>, Microsoft.FSharp.Collections.FSharpList<TItem>>,
            Microsoft.FSharp.Collections.FSharpList<Tuple<FSharpOption<TKey>, TItem>>,
            Microsoft.FSharp.Collections.FSharpList<Tuple<FSharpOption<TKey>, Microsoft.FSharp.Collections.
            FSharpList<TItem>>>> {
            /// <summary>
            /// Root type function that this closure was specialized from.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public GroupFoldStep Root;

            /// <summary>
            /// TKey stage that produced this closure.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public GroupFoldState<TKey> Context;

            /// <summary>
            /// Built only by GroupFoldState.Specialize, which passes both stages of the type
            /// function.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode]
            internal GroupByOrientKey(GroupFoldStep root, GroupFoldState<TKey> context) {
                Root = root;
                Context = context;
            }
        }
    }
}
