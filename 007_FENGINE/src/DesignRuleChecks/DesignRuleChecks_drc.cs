/*
 * Provides function objects and lazy sequences used by design rule checks on FENGINE objects.
 * OverlappedTraceFinder builds, for one text object, a list of object pairs, and
 * OverlappedTraceSequence joins those lists over an array of text objects into one flat sequence.
 * The adapter chain (CheckIdAdapter, then MessageAdapter, then FootprintPairAdapter) lets a
 * reporter written for CFEngineObject pairs accept footprint pairs, and ErrorReporter2 and
 * ErrorTupleReporter pass pairs to the checker's AddError. The filters and counters classify
 * objects by trace length, trace width or layer, and two further sequences walk the pads in a silk
 * object's cells and yield the silk and pad pairs that the checker reports as overlapped. Each
 * sequence is a resumable state machine whose stateCode records which enumerators are open, so
 * that GenerateNext and Close stay consistent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;

namespace DesignRuleChecks {
	static partial class DesignRuleHelpers {
    internal sealed partial class OverlappedTraceFinder : FSharpFunc<FENGINE.CFEngineObject,FSharpList<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>>> {
        /// <summary>
        /// Every step runs eagerly, so the returned list is complete and will not enumerate
        /// TextCopperObjects again when it is read later.
        /// </summary>
        public override FSharpList<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>> Invoke(FENGINE.CFEngineObject text_obj) {
          // Distinct drops repeated objects by their equality and keeps the first occurrence of
          // each, in encounter order.
          IEnumerable<FENGINE.CFEngineObject> copper_objs = SeqModule.Distinct<FENGINE.CFEngineObject>(new DesignRuleHelpers.TextCopperObjects(this.RuleChecker, text_obj, null, null, 0, null));
          // ToList walks the whole DistinctObjectSequence once and fixes its result as an
          // immutable F# list, which OverlapPairSequence then receives.
          FSharpList<FENGINE.CFEngineObject> objs = SeqModule.ToList<FENGINE.CFEngineObject>(new DesignRuleHelpers.DistinctObjectSequence(copper_objs, null, 0, null));
          // The pairs come out in the order OverlapPairSequence produces them, and ToList builds
          // the final list from them.
          return SeqModule.ToList<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>>(new DesignRuleHelpers.OverlapPairSequence(this.RuleChecker, text_obj, objs, null, 0, null));
        }
    }
    /// <summary>
    /// Flattens the output of GetOverlappedTraces over every element of Texts, in array order. For
    /// each text it calls the function once, then yields that call's pairs before moving to the
    /// next text. A text whose list is empty adds nothing.
    /// </summary>
    [Serializable()]
    [CompilationMappingAttribute(SourceConstructFlags.Closure)]
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    internal sealed class OverlappedTraceSequence : GeneratedSequenceBase<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>> {
        /// <summary>
        /// Source array; every fresh enumerator starts again from its first element.
        /// </summary>
        public FENGINE.CFEngineObject[] Texts;
        /// <summary>
        /// Called once per text object at the moment that text is reached, so its work is spread
        /// lazily across the enumeration.
        /// </summary>
        public FSharpFunc<FENGINE.CFEngineObject,FSharpList<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>>> GetOverlappedTraces;
        /// <summary>
        /// textEnum walks Texts, and pairEnum walks the list returned for the current text; each is
        /// null whenever it is not open.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerator<FENGINE.CFEngineObject> textEnum;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerator<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>> pairEnum;
        /// <summary>
        /// 0 means not started, 1 means the outer enumerator is open with no inner one, 2 means an
        /// inner enumerator was just opened, 3 means an inner item was yielded, and 4 means
        /// finished with both enumerators disposed.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int stateCode;
        /// <summary>
        /// Holds the pair yielded by the last successful GenerateNext and is reset to null when the
        /// sequence ends.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject> current;
        /// <summary>
        /// GetFreshEnumerator passes null enumerators, state 0 and a null current, so each new
        /// enumeration begins from its initial state.
        /// </summary>
        public OverlappedTraceSequence(FENGINE.CFEngineObject[] Texts, FSharpFunc<FENGINE.CFEngineObject,FSharpList<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>>> GetOverlappedTraces, System.Collections.Generic.IEnumerator<FENGINE.CFEngineObject> textEnum, System.Collections.Generic.IEnumerator<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>> pairEnum, int stateCode, Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject> current) {
          this.Texts = Texts;
          this.GetOverlappedTraces = GetOverlappedTraces;
          this.textEnum = textEnum;
          this.pairEnum = pairEnum;
          this.stateCode = stateCode;
          this.current = current;
        }
        /// <summary>
        /// Returns 1 after storing a pair in current, or 0 when the sequence is exhausted; next is
        /// never assigned. For example, with Texts [a, b] where a yields [p] and b yields [], the
        /// first call returns 1 with p, and the second call finds a's list empty, opens b's empty
        /// list and then returns 0.
        /// </summary>
        public override int GenerateNext(ref IEnumerable<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>> next) {
          bool finished = false;
          // Resumes where the previous call stopped: state 0 opens the text enumerator, state 3
          // continues with the current inner enumerator, and state 4 returns 0 at once.
          switch (this.stateCode) {
            case 1:
              finished = true;
              break;
            case 2:
              this.stateCode = 1;
              Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>>>(this.pairEnum);
              this.pairEnum = null;
              break;
            case 3:
              break;
            case 4:
              this.current = null;
              return 0;
            default:
              // The array is enumerated through IEnumerable, so the enumerator is a disposable
              // object that must be released in Close or at the end of the sequence.
              this.textEnum = ((System.Collections.Generic.IEnumerable<FENGINE.CFEngineObject>)this.Texts).GetEnumerator();
              this.stateCode = 1;
              break;
          }
          while (!finished) {
            // The inner list is drained before the outer enumerator advances, which keeps every
            // pair of a text together in the output.
            if (this.stateCode == 2 || this.stateCode == 3) {
              // stateCode becomes 3 before the method returns, so the next call resumes inside
              // this same inner list.
              if (this.pairEnum.MoveNext()) {
                Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject> pair = this.pairEnum.Current;
                this.stateCode = 3;
                this.current = pair;
                return 1;
              }
              // The state is moved to 1 before Dispose runs, so a later Close will not dispose
              // this enumerator a second time.
              this.stateCode = 1;
              Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>>>(this.pairEnum);
              this.pairEnum = null;
            }
            // Advancing to the next text is the only way the loop can reach an end, and it ends
            // once Texts runs out.
            if (this.textEnum.MoveNext()) {
              FENGINE.CFEngineObject text_obj = this.textEnum.Current;
              // The returned F# list is cast to IEnumerable to obtain an enumerator; the state
              // then becomes 2, so the loop reads from it right away.
              this.pairEnum = ((System.Collections.Generic.IEnumerable<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>>)this.GetOverlappedTraces.Invoke(text_obj)).GetEnumerator();
              this.stateCode = 2;
            } else {
              finished = true;
            }
          }
          // The state is set to 4 before the outer enumerator is disposed, so any later call or
          // Close does nothing even if Dispose throws.
          this.stateCode = 4;
          Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<FENGINE.CFEngineObject>>(this.textEnum);
          this.textEnum = null;
          this.stateCode = 4;
          this.current = null;
          return 0;
        }
        /// <summary>
        /// Releases whichever enumerators are still open when enumeration stops early. Each step
        /// moves stateCode forward before calling Dispose, so each enumerator is disposed at most
        /// once and the loop always reaches 4.
        /// </summary>
        public override void Close() {
          System.Exception exn = null;
          while (this.stateCode != 4) {
            try {
              // State 0 has opened nothing, so nothing needs disposing; states 2 and 3 also own
              // the inner enumerator, which is released before the outer one.
              if (this.stateCode != 0) {
                if (this.stateCode != 1) {
                  this.stateCode = 1;
                  Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>>>(this.pairEnum);
                }
                this.stateCode = 4;
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<FENGINE.CFEngineObject>>(this.textEnum);
              }
              this.stateCode = 4;
              this.current = null;
            }
            catch (Exception e) {
              // An exception from Dispose is kept, unwrapped if it was a non-Exception throw, and
              // the loop goes on so the other enumerator is still released; if both throw, the
              // later one is kept.
              exn = e is System.Runtime.CompilerServices.RuntimeWrappedException ? (Exception)((System.Runtime.CompilerServices.RuntimeWrappedException)e).WrappedException : e;
            } // catch end
          } // while end
          // The exception is rethrown only after both enumerators have been handled.
          if (exn != null) {
            throw exn;
          } // if end
        }
        /// <summary>
        /// Tells the base class whether Close has work to do: it is true only while an enumerator
        /// may be open (states 1 to 3).
        /// </summary>
        public override bool CheckClose {
          get {
            switch (this.stateCode) {
              case 0:
              case 4:
                return false;
              case 1:
              case 2:
                return true;
              case 3:
                return true;
            } // match end
            return true;
          }
        }
        [DebuggerNonUserCode()]
        public override Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject> LastGenerated {
          get {
            return this.current;
          }
        }
        /// <summary>
        /// The new instance shares Texts and GetOverlappedTraces but has its own state, so several
        /// enumerations can run side by side.
        /// </summary>
        [DebuggerNonUserCode()]
        public override System.Collections.Generic.IEnumerator<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>> GetFreshEnumerator() {
          return new DesignRuleHelpers.OverlappedTraceSequence(this.Texts, this.GetOverlappedTraces, null, null, 0, null);
        }
    }
    /// <summary>
    /// A reporter that takes the check id, the message and the pair in one call; as a
    /// three-argument optimized closure it can be invoked directly without building partial
    /// applications.
    /// </summary>
    [Serializable()]
    internal sealed class ErrorReporter2 : OptimizedClosures.FSharpFunc<int,string,Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>,Unit> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FENGINE.CFDesignRuleCheck checker;
        [DebuggerNonUserCode()]
        internal ErrorReporter2(FENGINE.CFDesignRuleCheck checker) {
          this.checker = checker;
        }
        public override Unit Invoke(int drc_check_id, string message, Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject> pair) {
          FENGINE.CFEngineObject obj1 = pair.Item1;
          FENGINE.CFEngineObject obj2 = pair.Item2;
          this.checker.AddError(drc_check_id, message, obj1, obj2);
          // Null is how F# represents its unit value.
          return null;
        }
    }
    /// <summary>
    /// Last stage of the adapter chain: it upcasts both footprints to CFEngineObject and builds a
    /// new tuple, since a tuple of footprints is not a tuple of CFEngineObject.
    /// </summary>
    [Serializable()]
    internal sealed class FootprintPairAdapter : FSharpFunc<Tuple<FENGINE.CFEngineFootprintPCB,FENGINE.CFEngineFootprintPCB>,Unit> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>,Unit> nextStage;
        [DebuggerNonUserCode()]
        internal FootprintPairAdapter(FSharpFunc<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>,Unit> nextStage) {
          this.nextStage = nextStage;
        }
        public override Unit Invoke(Tuple<FENGINE.CFEngineFootprintPCB,FENGINE.CFEngineFootprintPCB> pair) {
          FENGINE.CFEngineFootprintPCB footprint1 = pair.Item1;
          FENGINE.CFEngineFootprintPCB footprint2 = pair.Item2;
          // The result of nextStage is returned unchanged, so whatever the wrapped reporter does
          // also happens here.
          return this.nextStage.Invoke(new Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>(footprint1, footprint2));
        }
    }
    /// <summary>
    /// Middle stage: each call applies the message to the wrapped function, then wraps the
    /// resulting pair stage in a new FootprintPairAdapter.
    /// </summary>
    [Serializable()]
    internal sealed class MessageAdapter : FSharpFunc<string,FSharpFunc<Tuple<FENGINE.CFEngineFootprintPCB,FENGINE.CFEngineFootprintPCB>,Unit>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string,FSharpFunc<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>,Unit>> nextStage;
        [DebuggerNonUserCode()]
        internal MessageAdapter(FSharpFunc<string,FSharpFunc<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>,Unit>> nextStage) {
          this.nextStage = nextStage;
        }
        public override FSharpFunc<Tuple<FENGINE.CFEngineFootprintPCB,FENGINE.CFEngineFootprintPCB>,Unit> Invoke(string message) {
          FSharpFunc<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>,Unit> stage = this.nextStage.Invoke(message);
          return new DesignRuleHelpers.FootprintPairAdapter(stage);
        }
    }
    /// <summary>
    /// Outer stage: applying a check id gives a MessageAdapter, then a message gives a
    /// FootprintPairAdapter, and finally a footprint pair reaches the wrapped reporter with both
    /// footprints viewed as CFEngineObject.
    /// </summary>
    [Serializable()]
    internal sealed class CheckIdAdapter : FSharpFunc<int,FSharpFunc<string,FSharpFunc<Tuple<FENGINE.CFEngineFootprintPCB,FENGINE.CFEngineFootprintPCB>,Unit>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int,FSharpFunc<string,FSharpFunc<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>,Unit>>> nextStage;
        [DebuggerNonUserCode()]
        internal CheckIdAdapter(FSharpFunc<int,FSharpFunc<string,FSharpFunc<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>,Unit>>> nextStage) {
          this.nextStage = nextStage;
        }
        public override FSharpFunc<string,FSharpFunc<Tuple<FENGINE.CFEngineFootprintPCB,FENGINE.CFEngineFootprintPCB>,Unit>> Invoke(int drc_check_id) {
          FSharpFunc<string,FSharpFunc<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>,Unit>> stage = this.nextStage.Invoke(drc_check_id);
          return new DesignRuleHelpers.MessageAdapter(stage);
        }
    }
    /// <summary>
    /// Accepts traces longer than a threshold, and every circle and arc; all other objects are
    /// rejected.
    /// </summary>
    [Serializable()]
    internal sealed class LongTraceFilter : FSharpFunc<FENGINE.CFEngineObject,bool> {
        [DebuggerNonUserCode()]
        internal LongTraceFilter() {
        }
        public override bool Invoke(FENGINE.CFEngineObject obj) {
          // The threshold is recomputed on every call from FGLOBAL.inch.to_native(0.01).
          double dist = FGLOBAL.inch.to_native(0.01);
          if (obj.IsTrace) {
            FENGINE.CFEngineTrace trace = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<FENGINE.CFEngineTrace>(obj);
            // The comparison is strict, so a trace whose length equals the threshold is rejected.
            return (trace.line.length > dist);
          } else {
            // Circles and arcs pass without any size check.
            if (obj.IsCircle) {
              return true;
            } else {
              return obj.IsArc;
            } // if end
          } // if end
        }
        /// <summary>
        /// The filter captures no state, so this single shared instance can serve every caller.
        /// </summary>
        internal static readonly DesignRuleHelpers.LongTraceFilter Instance = new DesignRuleHelpers.LongTraceFilter();
    }
    /// <summary>
    /// Adds one to the silk or the attribute count according to the layer, starting from the counts
    /// it was built with.
    /// </summary>
    [Serializable()]
    internal sealed class LayerCounter : FSharpFunc<FENGINE.CFEngineLayer,Tuple<int,int>> {
      public int silk_count;
      public int attr_count;
      /// <summary>
      /// Returned unchanged for a layer that is neither silk nor attribute.
      /// </summary>
      public Tuple<int,int> skip;
      [DebuggerNonUserCode()]
      internal LayerCounter(int silk_count, int attr_count, Tuple<int,int> skip) {
        this.silk_count = silk_count;
        this.attr_count = attr_count;
        this.skip = skip;
      }
      public override Tuple<int,int> Invoke(FENGINE.CFEngineLayer layer) {
        // Silk is tested first, so a layer that is both silk and attribute counts only as silk;
        // for example, counts (2, 5) with a silk layer give (3, 5).
        if (layer.IsSilk) {
          return new Tuple<int,int>(this.silk_count + 1, this.attr_count);
        } // if end
        else {
          if (layer.IsAttribute) {
            return new Tuple<int,int>(this.silk_count, this.attr_count + 1);
          } else {
            return this.skip;
          } // if end
        } // if end
      }
    }
    /// <summary>
    /// Fold step that counts, per layer kind, the objects that pass IsSilkBoxLine, carrying the
    /// running counts as (silk, attribute).
    /// </summary>
    [Serializable()]
    internal sealed class SilkBoxLineCounter : OptimizedClosures.FSharpFunc<Tuple<int,int>,FENGINE.CFEngineObject,Tuple<int,int>> {
      public FSharpFunc<FENGINE.CFEngineObject,bool> IsSilkBoxLine;
      [DebuggerNonUserCode()]
      internal SilkBoxLineCounter(FSharpFunc<FENGINE.CFEngineObject,bool> IsSilkBoxLine) {
        this.IsSilkBoxLine = IsSilkBoxLine;
      }
      public override Tuple<int,int> Invoke(Tuple<int,int> counts, FENGINE.CFEngineObject obj) {
        int silk_count = counts.Item1;
        int attr_count = counts.Item2;
        // The counts are rebuilt into a fresh tuple, and that tuple is the result whenever nothing
        // is added.
        Tuple<int,int> skip = new Tuple<int,int>(silk_count, attr_count);
        FSharpFunc<FENGINE.CFEngineLayer,Tuple<int,int>> addLayer = new DesignRuleHelpers.LayerCounter(silk_count, attr_count, skip);
        // The predicate is checked before the layer is read, so objects that fail it never have
        // GetLayer evaluated.
        if (this.IsSilkBoxLine.Invoke(obj)) {
          FSharpOption<FENGINE.CFEngineLayer> objLayer = obj.GetLayer;
          // A null option is F#'s None, meaning the object has no layer, so it adds nothing; for
          // example, (1, 0) with a passing silk object gives (2, 0), but with no layer it stays
          // (1, 0).
          if (objLayer != null) {
            return addLayer.Invoke(objLayer.Value);
          } else {
            return skip;
          } // if end
        } else {
          return skip;
        } // if end
      }
    }
    /// <summary>
    /// Reporter with the check id and message fixed at construction; each pair passed to it becomes
    /// one AddError call with both of its objects.
    /// </summary>
    [Serializable()]
    internal sealed class ErrorTupleReporter : FSharpFunc<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>,Unit> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FENGINE.CFDesignRuleCheck checker;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int drc_check_id;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public string message;
      [DebuggerNonUserCode()]
      internal ErrorTupleReporter(FENGINE.CFDesignRuleCheck checker, int drc_check_id, string message) {
        this.checker = checker;
        this.drc_check_id = drc_check_id;
        this.message = message;
      }
      public override Unit Invoke(Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject> pair) {
        FENGINE.CFEngineObject obj1 = pair.Item1;
        FENGINE.CFEngineObject obj2 = pair.Item2;
        this.checker.AddError(this.drc_check_id, this.message, obj1, obj2);
        return null;
      }
    }
    /// <summary>
    /// Accepts only traces whose line width meets the checker's minimum silk width; every non-trace
    /// object is rejected.
    /// </summary>
    [Serializable()]
    internal sealed class WideSilkTraceFilter : FSharpFunc<FENGINE.CFEngineObject,bool> {
      public FENGINE.CFDesignRuleCheck checker;
      [DebuggerNonUserCode()]
      internal WideSilkTraceFilter(FENGINE.CFDesignRuleCheck checker) {
        this.checker = checker;
      }
      public override bool Invoke(FENGINE.CFEngineObject obj) {
        if (obj.IsTrace) {
          FENGINE.CFEngineTrace trace = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<FENGINE.CFEngineTrace>(obj);
          // The comparison is inclusive, so a width exactly equal to MIN_SILK_LINE_WIDTH passes.
          return (trace.line.width >= this.checker.MIN_SILK_LINE_WIDTH);
        } else {
          return false;
        } // if end
      }
    }
    /// <summary>
    /// Yields, for each cell index in silk_obj.Cells, every object listed in checker.m_PadCells at
    /// that index, cell by cell. Duplicates are not removed here, so a pad listed under several of
    /// the silk object's cells is yielded once per such cell.
    /// </summary>
    [Serializable()]
    [CompilationMappingAttribute(SourceConstructFlags.Closure)]
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    internal sealed class SilkPadCellSequence : GeneratedSequenceBase<FENGINE.CFEngineObject> {
      public FENGINE.CFDesignRuleCheck checker;
      public FENGINE.CFEngineObject silk_obj;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<int> cellEnum;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<FENGINE.CFEngineObject> padEnum;
      /// <summary>
      /// Uses the same codes as OverlappedTraceSequence: 0 means not started, 1 means the cell
      /// enumerator is open, 2 and 3 mean a pad enumerator is also open, and 4 means finished.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int stateCode;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FENGINE.CFEngineObject current;
      public SilkPadCellSequence(FENGINE.CFDesignRuleCheck checker, FENGINE.CFEngineObject silk_obj, System.Collections.Generic.IEnumerator<int> cellEnum, System.Collections.Generic.IEnumerator<FENGINE.CFEngineObject> padEnum, int stateCode, FENGINE.CFEngineObject current) {
        this.checker = checker;
        this.silk_obj = silk_obj;
        this.cellEnum = cellEnum;
        this.padEnum = padEnum;
        this.stateCode = stateCode;
        this.current = current;
      }
      public override int GenerateNext(ref IEnumerable<FENGINE.CFEngineObject> next) {
        bool finished = false;
        switch (this.stateCode) {
          case 1:
            finished = true;
            break;
          case 2:
            this.stateCode = 1;
            Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<FENGINE.CFEngineObject>>(this.padEnum);
            this.padEnum = null;
            break;
          case 3:
            break;
          case 4:
            this.current = null;
            return 0;
          default:
            // Cells is read when enumeration starts, not at construction, so each fresh
            // enumeration sees the cells the silk object has at that moment.
            this.cellEnum = ((System.Collections.Generic.IEnumerable<int>)this.silk_obj.Cells).GetEnumerator();
            this.stateCode = 1;
            break;
        }
        while (!finished) {
          if (this.stateCode == 2 || this.stateCode == 3) {
            if (this.padEnum.MoveNext()) {
              FENGINE.CFEngineObject pad_obj = this.padEnum.Current;
              this.stateCode = 3;
              this.current = pad_obj;
              return 1;
            }
            this.stateCode = 1;
            Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<FENGINE.CFEngineObject>>(this.padEnum);
            this.padEnum = null;
          }
          if (this.cellEnum.MoveNext()) {
            int cell = this.cellEnum.Current;
            // m_PadCells is indexed at the moment each cell is reached, so its contents are read
            // lazily, one cell at a time.
            this.padEnum = ((System.Collections.Generic.IEnumerable<FENGINE.CFEngineObject>)this.checker.m_PadCells[cell]).GetEnumerator();
            this.stateCode = 2;
          } else {
            finished = true;
          }
        }
        // Cleanup on normal exhaustion: the state is set to 4 before the cell enumerator is
        // disposed, so Close will not dispose it again.
        this.stateCode = 4;
        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<int>>(this.cellEnum);
        this.cellEnum = null;
        this.stateCode = 4;
        this.current = null;
        return 0;
      }
      /// <summary>
      /// Same disposal protocol as OverlappedTraceSequence.Close: the pad enumerator is released
      /// before the cell enumerator, and a failure is rethrown once both have been attempted.
      /// </summary>
      public override void Close() {
        System.Exception exn = null;
        while (this.stateCode != 4) {
          try {
            if (this.stateCode != 0) {
              if (this.stateCode != 1) {
                this.stateCode = 1;
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<FENGINE.CFEngineObject>>(this.padEnum);
              }
              this.stateCode = 4;
              Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<int>>(this.cellEnum);
            }
            this.stateCode = 4;
            this.current = null;
          }
          catch (Exception e) {
            exn = e is System.Runtime.CompilerServices.RuntimeWrappedException ? (Exception)((System.Runtime.CompilerServices.RuntimeWrappedException)e).WrappedException : e;
          } // catch end
        } // while end
        if (exn != null) {
          throw exn;
        } // if end
      }
      /// <summary>
      /// Returns true while state 1, 2 or 3 leaves an enumerator open, and false before start or
      /// after the end.
      /// </summary>
      public override bool CheckClose {
        get {
          switch (this.stateCode) {
            case 0:
            case 4:
              return false;
            case 1:
            case 2:
              return true;
            case 3:
              return true;
          } // match end
          return true;
        }
      }
      [DebuggerNonUserCode()]
      public override FENGINE.CFEngineObject LastGenerated {
        get {
          return this.current;
        }
      }
      [DebuggerNonUserCode()]
      public override System.Collections.Generic.IEnumerator<FENGINE.CFEngineObject> GetFreshEnumerator() {
        return new DesignRuleHelpers.SilkPadCellSequence(this.checker, this.silk_obj, null, null, 0, null);
      }
    }
    /// <summary>
    /// Yields the tuple (silk_obj, pad) for each pad in pads that checker.IsOverlapped reports as
    /// overlapping, in the order of pads. For example, with pads [p1, p2, p3] where only p2
    /// overlaps, it yields (silk_obj, p2) and then ends.
    /// </summary>
    [Serializable()]
    [CompilationMappingAttribute(SourceConstructFlags.Closure)]
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    internal sealed class SilkPadOverlapSequence : GeneratedSequenceBase<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>> {
      public FENGINE.CFDesignRuleCheck checker;
      public FENGINE.CFEngineObject silk_obj;
      public IEnumerable<FENGINE.CFEngineObject> pads;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<FENGINE.CFEngineObject> @enum;
      /// <summary>
      /// 0 means not started, 1 means the enumerator is open and scanning, 2 means a pair was
      /// yielded, and 3 means finished with the enumerator disposed.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int stateCode;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject> current;
      public SilkPadOverlapSequence(FENGINE.CFDesignRuleCheck checker, FENGINE.CFEngineObject silk_obj, IEnumerable<FENGINE.CFEngineObject> pads, System.Collections.Generic.IEnumerator<FENGINE.CFEngineObject> @enum, int stateCode, Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject> current) {
        this.checker = checker;
        this.silk_obj = silk_obj;
        this.pads = pads;
        this.@enum = @enum;
        this.stateCode = stateCode;
        this.current = current;
      }
      public override int GenerateNext(ref IEnumerable<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>> next) {
        bool finished = false;
        switch (this.stateCode) {
          case 1:
            finished = true;
            break;
          case 2:
            break;
          case 3:
            this.current = null;
            return 0;
          default:
            // pads is enumerated only when the first item is requested, and again for each fresh
            // enumerator, so a lazy source is evaluated once per enumeration.
            this.@enum = this.pads.GetEnumerator();
            this.stateCode = 1;
            break;
        }
        // Pads that do not overlap are skipped inside this loop, so each call runs until the next
        // hit or the end of pads.
        while (!finished && this.@enum.MoveNext()) {
          FENGINE.CFEngineObject padObj = this.@enum.Current;
          // The silk object is always passed as the first argument and the pad as the second.
          if (this.checker.IsOverlapped(this.silk_obj, padObj)) {
            this.stateCode = 2;
            this.current = new Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>(this.silk_obj, padObj);
            return 1;
          }
        }
        // The state is set to 3 before Dispose, so a later Close sees the sequence as finished and
        // does not dispose again.
        this.stateCode = 3;
        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<FENGINE.CFEngineObject>>(this.@enum);
        this.@enum = null;
        this.stateCode = 3;
        this.current = null;
        return 0;
      }
      /// <summary>
      /// With a single enumerator, Close moves to state 3 and disposes it once, unless the sequence
      /// never started; an exception is kept and rethrown after the loop.
      /// </summary>
      public override void Close() {
        System.Exception exn = null;
        while (this.stateCode != 3) {
          try {
            if (this.stateCode != 0) {
              this.stateCode = 3;
              Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<FENGINE.CFEngineObject>>(this.@enum);
            }
            this.stateCode = 3;
            this.current = null;
          }
          catch (Exception e) {
            exn = e is System.Runtime.CompilerServices.RuntimeWrappedException ? (Exception)((System.Runtime.CompilerServices.RuntimeWrappedException)e).WrappedException : e;
          } // catch end
        } // while end
        if (exn != null) {
          throw exn;
        } // if end
      }
      public override bool CheckClose {
        get {
          switch (this.stateCode) {
            case 0:
            case 3:
              return false;
            case 1:
              return true;
            case 2:
              return true;
          } // match end
          return true;
        }
      }
      [DebuggerNonUserCode()]
      public override Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject> LastGenerated {
        get {
          return this.current;
        }
      }
      [DebuggerNonUserCode()]
      public override System.Collections.Generic.IEnumerator<Tuple<FENGINE.CFEngineObject,FENGINE.CFEngineObject>> GetFreshEnumerator() {
        return new DesignRuleHelpers.SilkPadOverlapSequence(this.checker, this.silk_obj, this.pads, null, 0, null);
      }
    }
	} // DesignRuleHelpers end
} // DesignRuleChecks end
