/*
 * Builds the lazy sequences and function objects a design rule check uses to find overlaps, in two
 * groups: silk objects of footprints against other footprints, and text objects against copper
 * traces. Each sequence walks a collection held by the shared CFDesignRuleCheck (m_SilkObjects,
 * m_CopperCells) or a list handed to it. It runs as a resumable state machine whose ProgramCounter
 * records where the next GenerateNext call continues. The types fit together:
 * ExistingFootprintObjects yields objects that OverlappingFootprintFinder accepts,
 * OverlappedFootprintPairs flattens the pair lists such a finder returns, and ReportOverlapError
 * consumes one pair. On the text side, TextCopperObjects, DistinctObjectSequence and
 * OverlapPairSequence narrow a text's cell contents to overlapped traces.
 */
using FENGINE;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DesignRuleChecks
{
    static partial class DesignRuleHelpers
    {
        /// <summary>
        /// Function object that maps one silk object to a list of object pairs. It expands the
        /// object against its master through SilkOverlapSequence, then folds the resulting pairs
        /// through the UndoubleFootprintPairs function.
        /// </summary>
        [Serializable]
        internal sealed class OverlappingFootprintFinder : FSharpFunc<CFEngineObject, FSharpList<System.Tuple<CFEngineObject, CFEngineObject>>>
        {
            /// <summary>
            /// Shared rule checker passed on to SilkOverlapSequence on every call; it is set once
            /// in the constructor and never replaced.
            /// </summary>
            public CFDesignRuleCheck RuleChecker;

            /// <summary>
            /// Generic folding function, specialized to CFEngineObject at each call; whatever list
            /// it builds from the pairs is what Invoke returns.
            /// </summary>
            public FSharpTypeFunc UndoubleFootprintPairs;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal OverlappingFootprintFinder(CFDesignRuleCheck ruleChecker, FSharpTypeFunc UndoubleFootprintPairs)
            {
                this.RuleChecker = ruleChecker;
                this.UndoubleFootprintPairs = UndoubleFootprintPairs;
            }

            /// <summary>
            /// Runs once per silk object; no state is kept between calls, so the same instance can
            /// be applied to any number of objects.
            /// </summary>
            public override FSharpList<System.Tuple<CFEngineObject, CFEngineObject>> Invoke(CFEngineObject silk_obj)
            {
                // The object's master is passed alongside the object itself, so the overlap
                // sequence can relate the silk object to the footprint it belongs to.
                CFEngineObject master = silk_obj.master;
                // ToList runs the sequence to its end before anything is folded, so all of its
                // work happens inside this call rather than lazily later.
                FSharpList<System.Tuple<CFEngineObject, CFEngineObject>> footprintPairs = SeqModule.ToList<System.Tuple<CFEngineObject, CFEngineObject>>(new SilkOverlapSequence(RuleChecker, silk_obj, master, null, null, 0, null));
                // Folds left over the pairs, starting from an empty list and passing the
                // accumulator first and the pair second to the curried folder. An empty pair list
                // returns the empty list unchanged, and the result holds whatever the folder chose
                // to keep.
                return ListModule.Fold<System.Tuple<CFEngineObject, CFEngineObject>, FSharpList<System.Tuple<CFEngineObject, CFEngineObject>>>((FSharpFunc<FSharpList<System.Tuple<CFEngineObject, CFEngineObject>>, FSharpFunc<System.Tuple<CFEngineObject, CFEngineObject>, FSharpList<System.Tuple<CFEngineObject, CFEngineObject>>>>)this.UndoubleFootprintPairs.Specialize<CFEngineObject>(), FSharpList<System.Tuple<CFEngineObject, CFEngineObject>>.Empty, footprintPairs);
            }
        }

        /// <summary>
        /// Lazy sequence of the rule checker's silk objects whose master is a footprint and whose
        /// kernel object exists, yielded in m_SilkObjects order.
        /// </summary>
        [Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto), CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed class ExistingFootprintObjects : GeneratedSequenceBase<CFEngineObject>
        {
            /// <summary>
            /// Source of m_SilkObjects; the collection is read again each time enumeration starts,
            /// so later changes to it show up in a fresh enumeration.
            /// </summary>
            public CFDesignRuleCheck RuleChecker;

            /// <summary>
            /// Enumerator over m_SilkObjects; it stays null until the first GenerateNext and is
            /// disposed and cleared when the sequence ends.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public IEnumerator<CFEngineObject> @enum;

            /// <summary>
            /// 0 means not started, 1 means a call is inside the scanning loop, 2 means suspended
            /// just after yielding, and 3 means finished.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public int ProgramCounter;

            /// <summary>
            /// Object most recently yielded, read through LastGenerated; it is reset to null once
            /// the sequence ends or closes.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public CFEngineObject current;

            public ExistingFootprintObjects(CFDesignRuleCheck ruleChecker, IEnumerator<CFEngineObject> @enum, int programCounter, CFEngineObject current)
            {
                this.RuleChecker = ruleChecker;
                this.@enum = @enum;
                this.ProgramCounter = programCounter;
                this.current = current;
            }

            /// <summary>
            /// Returns 1 when a new object is ready in current and 0 when the sequence is
            /// exhausted; the next parameter is never assigned.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<CFEngineObject> next)
            {
                // Once finished, every further call keeps returning 0.
                if (this.ProgramCounter == 3)
                {
                    this.current = null;
                    return 0;
                }
                // State 1 is held only while a call is inside the loop below, so a call that
                // starts in state 1 skips straight to disposal and ends the sequence.
                if (this.ProgramCounter != 1)
                {
                    if (this.ProgramCounter != 2)
                    {
                        // Only a call in state 0 opens the enumerator; state 2 reuses the open one
                        // so scanning resumes after the last yielded object.
                        this.@enum = ((IEnumerable<CFEngineObject>)this.RuleChecker.m_SilkObjects).GetEnumerator();
                        this.ProgramCounter = 1;
                    }
                    while (this.@enum.MoveNext())
                    {
                        CFEngineObject silk_obj = this.@enum.Current;
                        // Both conditions must hold; an object with a footprint master but no
                        // kernel object is skipped without being yielded.
                        if (silk_obj.master.IsFootprint && silk_obj.KernelObjectExists)
                        {
                            // Setting state 2 before returning makes the next call continue the
                            // while loop instead of reopening the enumerator.
                            this.ProgramCounter = 2;
                            this.current = silk_obj;
                            return 1;
                        }
                    }
                }
                // The state is set to finished before Dispose runs, so if Dispose throws, later
                // calls still see a finished sequence and return 0.
                this.ProgramCounter = 3;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.@enum);
                this.@enum = null;
                this.ProgramCounter = 3;
                this.current = null;
                return 0;
            }

            /// <summary>
            /// Disposes the enumerator when enumeration stops early and leaves the sequence
            /// finished; exceptions are caught and rethrown only after the state is final.
            /// </summary>
            public override void Close()
            {
                Exception error = null;
                // The loop cannot repeat indefinitely, because state 3 is assigned before the
                // Dispose call that might throw.
                while (this.ProgramCounter != 3)
                {
                    try
                    {
                        // In state 0 no enumerator has been opened yet, so there is nothing to
                        // dispose.
                        if (this.ProgramCounter != 0)
                        {
                            this.ProgramCounter = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.@enum);
                        }
                        this.ProgramCounter = 3;
                        this.current = null;
                    }
                    catch (global::System.Exception ex)
                    {
                        // A RuntimeWrappedException carries a thrown value that is not a
                        // System.Exception; its wrapped value is unwrapped and kept so the
                        // original error is the one rethrown.
                        error = (ex is global::System.Runtime.CompilerServices.RuntimeWrappedException) ? ((global::System.Exception)((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException) : ex;
                    }
                }
                if (error != null)
                {
                    // Only the last caught exception is rethrown, after the state is already
                    // final.
                    throw error;
                }
            }

            /// <summary>
            /// True while an enumerator may be open (states 1 and 2), telling the base class that
            /// Close has work to do; false before start and after finish.
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    switch (this.ProgramCounter)
                    {
                        case 0:
                        case 3:
                            return false;

                        case 1:
                            return true;

                        case 2:
                            return true;
                    }
                    return true;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode]
            public override CFEngineObject LastGenerated
            {
                get
                {
                    return this.current;
                }
            }

            /// <summary>
            /// Returns a new instance in state 0 sharing only RuleChecker, so each enumeration
            /// scans m_SilkObjects from the start with its own position.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            public override IEnumerator<CFEngineObject> GetFreshEnumerator()
            {
                return new ExistingFootprintObjects(this.RuleChecker, null, 0, null);
            }
        }

        /// <summary>
        /// Lazy flattening sequence: for each object in FootprintSilkLines, in list order, it calls
        /// GetOverlappedFootprints and yields every pair of the returned list before moving to the
        /// next object.
        /// </summary>
        [Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto), CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed class OverlappedFootprintPairs : GeneratedSequenceBase<System.Tuple<CFEngineObject, CFEngineObject>>
        {
            /// <summary>
            /// Per-object function supplying the pairs; it is invoked once for each list element
            /// during enumeration, not when the sequence is built.
            /// </summary>
            public FSharpFunc<CFEngineObject, FSharpList<System.Tuple<CFEngineObject, CFEngineObject>>> GetOverlappedFootprints;
            /// <summary>
            /// Objects to expand; an empty list gives an empty sequence without any call to
            /// GetOverlappedFootprints.
            /// </summary>
            public FSharpList<CFEngineObject> FootprintSilkLines;

            /// <summary>
            /// Outer enumerator over FootprintSilkLines, opened on the first GenerateNext.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public IEnumerator<CFEngineObject> silkLineEnum;

            /// <summary>
            /// Inner enumerator over the pair list returned for the current object; replaced for
            /// each object and disposed when that list runs out.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public IEnumerator<System.Tuple<CFEngineObject, CFEngineObject>> pairEnum;

            /// <summary>
            /// 0 means not started, 1 means the outer enumerator is open with no inner one, 2 means
            /// an inner enumerator was just opened, 3 means suspended after yielding a pair, and 4
            /// means finished.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public int ProgramCounter;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public System.Tuple<CFEngineObject, CFEngineObject> current;

            public OverlappedFootprintPairs(FSharpFunc<CFEngineObject, FSharpList<System.Tuple<CFEngineObject, CFEngineObject>>> GetOverlappedFootprints, FSharpList<CFEngineObject> FootprintSilkLines, IEnumerator<CFEngineObject> silkLineEnum, IEnumerator<System.Tuple<CFEngineObject, CFEngineObject>> pairEnum, int programCounter, System.Tuple<CFEngineObject, CFEngineObject> current)
            {
                this.GetOverlappedFootprints = GetOverlappedFootprints;
                this.FootprintSilkLines = FootprintSilkLines;
                this.silkLineEnum = silkLineEnum;
                this.pairEnum = pairEnum;
                this.ProgramCounter = programCounter;
                this.current = current;
            }

            /// <summary>
            /// Returns 1 with a pair in current, or 0 at the end; for example, objects A and B with
            /// pair lists [p1] and [] yield p1, then 0.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<System.Tuple<CFEngineObject, CFEngineObject>> next)
            {
                if (this.ProgramCounter == 4)
                {
                    this.current = null;
                    return 0;
                }
                if (this.ProgramCounter != 1)
                {
                    // State 3 means the inner enumerator is still open and positioned on the last
                    // yielded pair, so the loop must resume it without advancing the outer
                    // enumerator.
                    bool innerOpen = this.ProgramCounter == 3;
                    // State 2 is held only between opening an inner enumerator and its first
                    // MoveNext inside one call, so entering here drops that inner enumerator and
                    // resumes with the next outer object.
                    if (this.ProgramCounter == 2)
                    {
                        this.ProgramCounter = 1;
                        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<System.Tuple<CFEngineObject, CFEngineObject>>>(this.pairEnum);
                        this.pairEnum = null;
                    }
                    else if (!innerOpen)
                    {
                        // Only a call in state 0 opens the outer enumerator.
                        this.silkLineEnum = ((IEnumerable<CFEngineObject>)this.FootprintSilkLines).GetEnumerator();
                        this.ProgramCounter = 1;
                    }
                    // innerOpen lets a resumed call enter the loop body once without consuming an
                    // outer element.
                    while (innerOpen || this.silkLineEnum.MoveNext())
                    {
                        if (!innerOpen)
                        {
                            CFEngineObject silkLine = this.silkLineEnum.Current;
                            // The function runs here, lazily, once per object; its pair list is
                            // enumerated immediately.
                            this.pairEnum = ((IEnumerable<System.Tuple<CFEngineObject, CFEngineObject>>)this.GetOverlappedFootprints.Invoke(silkLine)).GetEnumerator();
                            this.ProgramCounter = 2;
                        }
                        // Cleared after the first pass so later iterations advance the outer
                        // enumerator normally.
                        innerOpen = false;
                        if (this.pairEnum.MoveNext())
                        {
                            System.Tuple<CFEngineObject, CFEngineObject> pair = this.pairEnum.Current;
                            // State 3 makes the next call continue this same inner enumerator.
                            this.ProgramCounter = 3;
                            this.current = pair;
                            return 1;
                        }
                        // When an object's pair list is exhausted, its enumerator is disposed and
                        // the state drops back to 1 before the outer enumerator advances.
                        this.ProgramCounter = 1;
                        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<System.Tuple<CFEngineObject, CFEngineObject>>>(this.pairEnum);
                        this.pairEnum = null;
                    }
                }
                // The state is set to finished before disposing the outer enumerator, so a
                // throwing Dispose still leaves the sequence finished.
                this.ProgramCounter = 4;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.silkLineEnum);
                this.silkLineEnum = null;
                this.ProgramCounter = 4;
                this.current = null;
                return 0;
            }

            /// <summary>
            /// Disposes any open enumerators, inner first and then outer, when enumeration stops
            /// early; exceptions are held until the state reaches 4.
            /// </summary>
            public override void Close()
            {
                Exception error = null;
                while (this.ProgramCounter != 4)
                {
                    try
                    {
                        // States 2 and 3 mean an inner enumerator is open; state 1 is assigned
                        // first so a throwing Dispose moves on to the outer enumerator on the next
                        // pass.
                        if (this.ProgramCounter != 0 && this.ProgramCounter != 1)
                        {
                            this.ProgramCounter = 1;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<System.Tuple<CFEngineObject, CFEngineObject>>>(this.pairEnum);
                        }
                        // Reached directly from state 1 or after the inner enumerator is disposed;
                        // state 4 is set before Dispose so the loop ends even if it throws.
                        if (this.ProgramCounter == 1)
                        {
                            this.ProgramCounter = 4;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.silkLineEnum);
                        }
                        this.ProgramCounter = 4;
                        this.current = null;
                    }
                    catch (global::System.Exception ex)
                    {
                        error = (ex is global::System.Runtime.CompilerServices.RuntimeWrappedException) ? ((global::System.Exception)((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException) : ex;
                    }
                }
                if (error != null)
                {
                    throw error;
                }
            }

            /// <summary>
            /// True in states 1 to 3, when at least the outer enumerator is open; false before
            /// start and after finish.
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    switch (this.ProgramCounter)
                    {
                        case 0:
                        case 4:
                            return false;

                        case 1:
                            return true;

                        case 2:
                            return true;

                        case 3:
                            return true;
                    }
                    return true;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode]
            public override System.Tuple<CFEngineObject, CFEngineObject> LastGenerated
            {
                get
                {
                    return this.current;
                }
            }

            /// <summary>
            /// Returns a new instance in state 0 with the same function and list, so each
            /// enumeration calls GetOverlappedFootprints again for every object.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            public override IEnumerator<System.Tuple<CFEngineObject, CFEngineObject>> GetFreshEnumerator()
            {
                return new OverlappedFootprintPairs(this.GetOverlappedFootprints, this.FootprintSilkLines, null, null, 0, null);
            }
        }

        /// <summary>
        /// Function object that records one overlap pair as a rule error, using the check id and
        /// message fixed when it is built.
        /// </summary>
        [Serializable]
        internal sealed class ReportOverlapError : FSharpFunc<System.Tuple<CFEngineObject, CFEngineObject>, Unit>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public CFDesignRuleCheck RuleChecker;
            /// <summary>
            /// Check id passed unchanged to AddError for every pair this instance reports.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public int drc_check_id;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public string message;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ReportOverlapError(CFDesignRuleCheck ruleChecker, int drc_check_id, string message)
            {
                this.RuleChecker = ruleChecker;
                this.drc_check_id = drc_check_id;
                this.message = message;
            }

            /// <summary>
            /// Splits the pair and passes both objects, first and then second, to AddError with the
            /// stored id and message.
            /// </summary>
            public override Unit Invoke(System.Tuple<CFEngineObject, CFEngineObject> pair)
            {
                CFEngineObject first = pair.Item1;
                CFEngineObject second = pair.Item2;
                this.RuleChecker.AddError(drc_check_id, message, first, second);
                // Null is the runtime value of F# unit, so returning it signals a call made only
                // for its effect.
                return null;
            }
        }

        /// <summary>
        /// Lazy sequence of the copper objects stored under each of a text object's cells, yielded
        /// cell by cell in Cells order. No step removes repeats, so an object stored under two of
        /// the text's cells comes out twice.
        /// </summary>
        [Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto), CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed class TextCopperObjects : GeneratedSequenceBase<CFEngineObject>
        {
            public CFDesignRuleCheck RuleChecker;
            /// <summary>
            /// Text object whose Cells are read each time enumeration starts.
            /// </summary>
            public CFEngineObject text_obj;

            /// <summary>
            /// Enumerator over the cell ids of text_obj.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public IEnumerator<int> cellEnum;

            /// <summary>
            /// Enumerator over the copper objects of the current cell; replaced for each cell and
            /// disposed when that cell is exhausted.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public IEnumerator<CFEngineObject> objectEnum;

            /// <summary>
            /// Same layout as in OverlappedFootprintPairs: 0 not started, 1 outer enumerator open,
            /// 2 inner enumerator just opened, 3 suspended after a yield, 4 finished.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public int ProgramCounter;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public CFEngineObject current;

            public TextCopperObjects(CFDesignRuleCheck ruleChecker, CFEngineObject text_obj, IEnumerator<int> cellEnum, IEnumerator<CFEngineObject> objectEnum, int programCounter, CFEngineObject current)
            {
                this.RuleChecker = ruleChecker;
                this.text_obj = text_obj;
                this.cellEnum = cellEnum;
                this.objectEnum = objectEnum;
                this.ProgramCounter = programCounter;
                this.current = current;
            }

            /// <summary>
            /// Returns 1 with a copper object in current, or 0 when every cell has been walked; a
            /// cell with no objects yields nothing and the loop moves to the next cell.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<CFEngineObject> next)
            {
                if (this.ProgramCounter == 4)
                {
                    this.current = null;
                    return 0;
                }
                if (this.ProgramCounter != 1)
                {
                    // State 3 means a cell's object enumerator is still open, so the loop resumes
                    // it instead of taking the next cell id.
                    bool innerOpen = this.ProgramCounter == 3;
                    if (this.ProgramCounter == 2)
                    {
                        this.ProgramCounter = 1;
                        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.objectEnum);
                        this.objectEnum = null;
                    }
                    else if (!innerOpen)
                    {
                        // Only a call in state 0 opens the cell enumerator; any other entry state
                        // reuses or has already released it.
                        this.cellEnum = ((IEnumerable<int>)this.text_obj.Cells).GetEnumerator();
                        this.ProgramCounter = 1;
                    }
                    while (innerOpen || this.cellEnum.MoveNext())
                    {
                        if (!innerOpen)
                        {
                            int cell_id = this.cellEnum.Current;
                            // Each cell id is used directly as the index into m_CopperCells for
                            // this cell's copper objects.
                            this.objectEnum = ((IEnumerable<CFEngineObject>)this.RuleChecker.m_CopperCells[cell_id]).GetEnumerator();
                            this.ProgramCounter = 2;
                        }
                        innerOpen = false;
                        if (this.objectEnum.MoveNext())
                        {
                            CFEngineObject copper_obj = this.objectEnum.Current;
                            // State 3 makes the next call continue the same cell's objects.
                            this.ProgramCounter = 3;
                            this.current = copper_obj;
                            return 1;
                        }
                        // An exhausted cell's enumerator is disposed and cleared before the next
                        // cell id is read.
                        this.ProgramCounter = 1;
                        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.objectEnum);
                        this.objectEnum = null;
                    }
                }
                // Finished is recorded before the cell enumerator is disposed, so a throwing
                // Dispose still leaves the sequence in state 4.
                this.ProgramCounter = 4;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(this.cellEnum);
                this.cellEnum = null;
                this.ProgramCounter = 4;
                this.current = null;
                return 0;
            }

            /// <summary>
            /// Disposes the object enumerator and then the cell enumerator when enumeration stops
            /// early, holding any exception until the state reaches 4.
            /// </summary>
            public override void Close()
            {
                Exception error = null;
                while (this.ProgramCounter != 4)
                {
                    try
                    {
                        // States 2 and 3 mean an object enumerator is open; dropping to 1 first
                        // lets the next pass dispose the cell enumerator even if this Dispose
                        // throws.
                        if (this.ProgramCounter != 0 && this.ProgramCounter != 1)
                        {
                            this.ProgramCounter = 1;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.objectEnum);
                        }
                        if (this.ProgramCounter == 1)
                        {
                            this.ProgramCounter = 4;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(this.cellEnum);
                        }
                        this.ProgramCounter = 4;
                        this.current = null;
                    }
                    catch (global::System.Exception ex)
                    {
                        error = (ex is global::System.Runtime.CompilerServices.RuntimeWrappedException) ? ((global::System.Exception)((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException) : ex;
                    }
                }
                if (error != null)
                {
                    throw error;
                }
            }

            /// <summary>
            /// True in states 1 to 3, when enumerators may be open; false before start and after
            /// finish.
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    switch (this.ProgramCounter)
                    {
                        case 0:
                        case 4:
                            return false;

                        case 1:
                            return true;

                        case 2:
                            return true;

                        case 3:
                            return true;
                    }
                    return true;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode]
            public override CFEngineObject LastGenerated
            {
                get
                {
                    return this.current;
                }
            }

            /// <summary>
            /// Returns a new instance in state 0 for the same checker and text, so each enumeration
            /// reads Cells and m_CopperCells again.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            public override IEnumerator<CFEngineObject> GetFreshEnumerator()
            {
                return new TextCopperObjects(this.RuleChecker, this.text_obj, null, null, 0, null);
            }
        }

        /// <summary>
        /// Lazy filter that yields, in source order, only the objects of the given sequence whose
        /// IsTrace is true; it passes each object once and does not compare objects with each
        /// other.
        /// </summary>
        [Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto), CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed class DistinctObjectSequence : GeneratedSequenceBase<CFEngineObject>
        {
            /// <summary>
            /// Source sequence; GetEnumerator is called on it again for each enumeration, so a lazy
            /// source is re-run every time.
            /// </summary>
            public IEnumerable<CFEngineObject> objects;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public IEnumerator<CFEngineObject> @enum;

            /// <summary>
            /// 0 not started, 1 inside the filtering loop, 2 suspended after yielding, 3 finished.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public int ProgramCounter;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public CFEngineObject current;

            public DistinctObjectSequence(IEnumerable<CFEngineObject> objects, IEnumerator<CFEngineObject> @enum, int programCounter, CFEngineObject current)
            {
                this.objects = objects;
                this.@enum = @enum;
                this.ProgramCounter = programCounter;
                this.current = current;
            }

            /// <summary>
            /// Returns 1 with the next trace in current, or 0 once the source is exhausted; an
            /// empty source or one with no traces gives 0 on the first call.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<CFEngineObject> next)
            {
                if (this.ProgramCounter == 3)
                {
                    this.current = null;
                    return 0;
                }
                // Starting a call in state 1 skips directly to disposal and ends the sequence.
                if (this.ProgramCounter != 1)
                {
                    if (this.ProgramCounter != 2)
                    {
                        // Only a call in state 0 opens the source; state 2 resumes the existing
                        // enumerator.
                        this.@enum = this.objects.GetEnumerator();
                        this.ProgramCounter = 1;
                    }
                    while (this.@enum.MoveNext())
                    {
                        CFEngineObject obj = this.@enum.Current;
                        // Objects whose IsTrace is false are passed over without yielding.
                        if (obj.IsTrace)
                        {
                            this.ProgramCounter = 2;
                            this.current = obj;
                            return 1;
                        }
                    }
                }
                // Finished is recorded before Dispose, so a throwing Dispose still leaves the
                // sequence in state 3.
                this.ProgramCounter = 3;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.@enum);
                this.@enum = null;
                this.ProgramCounter = 3;
                this.current = null;
                return 0;
            }

            /// <summary>
            /// Disposes the source enumerator if one was opened and leaves the sequence finished,
            /// rethrowing any caught exception afterwards.
            /// </summary>
            public override void Close()
            {
                Exception error = null;
                while (this.ProgramCounter != 3)
                {
                    try
                    {
                        if (this.ProgramCounter != 0)
                        {
                            this.ProgramCounter = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.@enum);
                        }
                        this.ProgramCounter = 3;
                        this.current = null;
                    }
                    catch (global::System.Exception ex)
                    {
                        error = (ex is global::System.Runtime.CompilerServices.RuntimeWrappedException) ? ((global::System.Exception)((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException) : ex;
                    }
                }
                if (error != null)
                {
                    throw error;
                }
            }

            /// <summary>
            /// True while the source enumerator may be open (states 1 and 2).
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    switch (this.ProgramCounter)
                    {
                        case 0:
                        case 3:
                            return false;

                        case 1:
                            return true;

                        case 2:
                            return true;
                    }
                    return true;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode]
            public override CFEngineObject LastGenerated
            {
                get
                {
                    return this.current;
                }
            }

            /// <summary>
            /// Returns a new instance in state 0 over the same source, which restarts the filter
            /// from the source's first element.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            public override IEnumerator<CFEngineObject> GetFreshEnumerator()
            {
                return new DistinctObjectSequence(this.objects, null, 0, null);
            }
        }

        /// <summary>
        /// Lazy sequence of pairs (text_obj, trace) for each trace in traces that
        /// RuleChecker.IsOverlapped reports as overlapping the text; the text object is always the
        /// first item of each pair.
        /// </summary>
        [Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto), CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed class OverlapPairSequence : GeneratedSequenceBase<System.Tuple<CFEngineObject, CFEngineObject>>
        {
            public CFDesignRuleCheck RuleChecker;
            public CFEngineObject text_obj;
            /// <summary>
            /// Candidate traces, tested in list order; an empty list yields no pairs.
            /// </summary>
            public FSharpList<CFEngineObject> traces;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public IEnumerator<CFEngineObject> @enum;

            /// <summary>
            /// 0 not started, 1 inside the test loop, 2 suspended after yielding, 3 finished.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public int ProgramCounter;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public System.Tuple<CFEngineObject, CFEngineObject> current;

            public OverlapPairSequence(CFDesignRuleCheck ruleChecker, CFEngineObject text_obj, FSharpList<CFEngineObject> traces, IEnumerator<CFEngineObject> @enum, int programCounter, System.Tuple<CFEngineObject, CFEngineObject> current)
            {
                this.RuleChecker = ruleChecker;
                this.text_obj = text_obj;
                this.traces = traces;
                this.@enum = @enum;
                this.ProgramCounter = programCounter;
                this.current = current;
            }

            /// <summary>
            /// Returns 1 with a new pair in current, or 0 after the last trace has been tested.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<System.Tuple<CFEngineObject, CFEngineObject>> next)
            {
                if (this.ProgramCounter == 3)
                {
                    this.current = null;
                    return 0;
                }
                if (this.ProgramCounter != 1)
                {
                    if (this.ProgramCounter != 2)
                    {
                        // Only a call in state 0 opens the list enumerator; state 2 resumes after
                        // the last trace that yielded a pair.
                        this.@enum = ((IEnumerable<CFEngineObject>)this.traces).GetEnumerator();
                        this.ProgramCounter = 1;
                    }
                    while (this.@enum.MoveNext())
                    {
                        CFEngineObject trace = this.@enum.Current;
                        // IsOverlapped is called once per trace during enumeration, with the text
                        // object first; traces it rejects produce nothing.
                        if (this.RuleChecker.IsOverlapped(this.text_obj, trace))
                        {
                            this.ProgramCounter = 2;
                            // A new tuple is made for each hit, so yielded pairs are separate
                            // objects even when they hold the same text object.
                            this.current = new System.Tuple<CFEngineObject, CFEngineObject>(this.text_obj, trace);
                            return 1;
                        }
                    }
                }
                // Finished is recorded before Dispose, so a throwing Dispose still leaves the
                // sequence in state 3.
                this.ProgramCounter = 3;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.@enum);
                this.@enum = null;
                this.ProgramCounter = 3;
                this.current = null;
                return 0;
            }

            /// <summary>
            /// Disposes the list enumerator if one was opened and leaves the sequence finished,
            /// rethrowing any caught exception afterwards.
            /// </summary>
            public override void Close()
            {
                Exception error = null;
                while (this.ProgramCounter != 3)
                {
                    try
                    {
                        if (this.ProgramCounter != 0)
                        {
                            this.ProgramCounter = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.@enum);
                        }
                        this.ProgramCounter = 3;
                        this.current = null;
                    }
                    catch (global::System.Exception ex)
                    {
                        error = (ex is global::System.Runtime.CompilerServices.RuntimeWrappedException) ? ((global::System.Exception)((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException) : ex;
                    }
                }
                if (error != null)
                {
                    throw error;
                }
            }

            /// <summary>
            /// True while the list enumerator may be open (states 1 and 2).
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    switch (this.ProgramCounter)
                    {
                        case 0:
                        case 3:
                            return false;

                        case 1:
                            return true;

                        case 2:
                            return true;
                    }
                    return true;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode]
            public override System.Tuple<CFEngineObject, CFEngineObject> LastGenerated
            {
                get
                {
                    return this.current;
                }
            }

            /// <summary>
            /// Returns a new instance in state 0 with the same checker, text and trace list, so
            /// each enumeration runs every IsOverlapped test again.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            public override IEnumerator<System.Tuple<CFEngineObject, CFEngineObject>> GetFreshEnumerator()
            {
                return new OverlapPairSequence(this.RuleChecker, this.text_obj, this.traces, null, 0, null);
            }
        }

        [Serializable]
        internal sealed partial class
                OverlappedTraceFinder : FSharpFunc<CFEngineObject, FSharpList<System.Tuple<CFEngineObject, CFEngineObject>>>
        {
            /// <summary>
            /// Rule checker held for the whole life of this function object; it is set once in the
            /// constructor.
            /// </summary>
            public CFDesignRuleCheck RuleChecker;

            /// <summary>
            /// Stores only the checker; this instance keeps no per-call state.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal OverlappedTraceFinder(CFDesignRuleCheck ruleChecker)
            {
                this.RuleChecker = ruleChecker;
            }
        }
    }
}
