/*
 * Lazy filters and pair producers for a design rule check that relates silk objects to copper on a
 * board. Each sequence class is a resumable state machine over a CFEngineObject array: the pc
 * field records where the last call stopped, and the fields hold the enumerators that are open
 * between calls. SilkOverlapPairer turns one silk object into a list of overlap pairs, and its
 * type matches the callback that ThickTraceOverlapSequence flattens across all thick silk objects.
 * Four single-pass filters keep existing silk objects, non-via pads, existing text, and existing
 * text or traces. The remaining function objects recalculate bounding rectangles, fold them into a
 * union, and adapt curried integer actions.
 */
using FENGINE;
using FGLOBAL;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DesignRuleChecks
{
  internal static partial class DesignRuleHelpers
  {
    /// <summary>
    /// A function object that maps one silk object to the list of pairs the two inner sequences
    /// produce for it. Its type matches the GetOverlappedCopperPads field of
    /// ThickTraceOverlapSequence, so it can serve as that callback.
    /// </summary>
    [Serializable]
    internal sealed class SilkOverlapPairer : FSharpFunc<CFEngineObject, FSharpList<Tuple<CFEngineObject, CFEngineObject>>>
    {
      /// <summary>
      /// Handed unchanged to both inner sequences on every Invoke. Because the field is public and
      /// mutable, replacing it changes only the calls made afterwards.
      /// </summary>
      public CFDesignRuleCheck RuleCheck;

      [DebuggerNonUserCode]
      internal SilkOverlapPairer(CFDesignRuleCheck RuleCheck)
      {
        this.RuleCheck = RuleCheck;
      }

      /// <summary>
      /// Builds new sequences on each call and caches nothing, so calling it twice for the same
      /// silk object repeats all the work.
      /// </summary>
      public override FSharpList<Tuple<CFEngineObject, CFEngineObject>> Invoke(CFEngineObject silk_obj)
      {
        IEnumerable<CFEngineObject> silk_copp_objs;
        // The trailing arguments follow the same pattern as the GetFreshEnumerator calls in this
        // file, where null enumerators and a state of 0 mean not yet started.
        IEnumerable<CFEngineObject> source = new DesignRuleHelpers.SilkPadCellSequence(this.RuleCheck, silk_obj, null, null, 0, null);
        // Distinct relies on the equality of CFEngineObject. If two separate instances stand for
        // the same board item and are unequal, both remain.
        silk_copp_objs = SeqModule.Distinct<CFEngineObject>(source);
        // The pairs are forced into a list here, so the lazy sequences run right away rather than
        // each time the result is read.
        return SeqModule.ToList<Tuple<CFEngineObject, CFEngineObject>>(new DesignRuleHelpers.SilkPadOverlapSequence(this.RuleCheck, silk_obj, silk_copp_objs, null, 0, null));
      }
    }

    /// <summary>
    /// Flattens the overlap pairs of every thick silk object into one sequence, in array order. It
    /// keeps at most one outer and one inner enumerator open, and it records which is open in pc so
    /// that GenerateNext can resume and Close can clean up.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ThickTraceOverlapSequence : GeneratedSequenceBase<Tuple<CFEngineObject, CFEngineObject>>
    {
      /// <summary>
      /// Only the reference is stored, not a copy, so changes made to the array's elements between
      /// enumerations show up in the next pass.
      /// </summary>
      public CFEngineObject[] silk_objects;
      /// <summary>
      /// Called once per silk object on each pass over the sequence.
      /// </summary>
      public FSharpFunc<CFEngineObject, bool> IsThickTrace;
      /// <summary>
      /// Called once per thick silk object on each pass. A fresh enumerator therefore calls it
      /// again for every thick object.
      /// </summary>
      public FSharpFunc<CFEngineObject, FSharpList<Tuple<CFEngineObject, CFEngineObject>>> GetOverlappedCopperPads;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<CFEngineObject> silkEnum;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<Tuple<CFEngineObject, CFEngineObject>> pairEnum;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int pc;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Tuple<CFEngineObject, CFEngineObject> current;

      /// <summary>
      /// The last four arguments carry the enumeration state. GetFreshEnumerator passes null, null,
      /// 0, null to start a new pass.
      /// </summary>
      public ThickTraceOverlapSequence(
        CFEngineObject[] silk_objects,
        FSharpFunc<CFEngineObject, bool> IsThickTrace,
        FSharpFunc<CFEngineObject, FSharpList<Tuple<CFEngineObject, CFEngineObject>>> GetOverlappedCopperPads,
        IEnumerator<CFEngineObject> silkEnum,
        IEnumerator<Tuple<CFEngineObject, CFEngineObject>> pairEnum,
        int pc,
        Tuple<CFEngineObject, CFEngineObject> current)
      {
        this.silk_objects = silk_objects;
        this.IsThickTrace = IsThickTrace;
        this.GetOverlappedCopperPads = GetOverlappedCopperPads;
        this.silkEnum = silkEnum;
        this.pairEnum = pairEnum;
        this.pc = pc;
        this.current = current;
      }

      /// <summary>
      /// Returns 1 when current holds the next pair and 0 at the end. The next parameter is never
      /// written. Example: for silk_objects [A thin, B thick with pairs p1 and p2, C thick with an
      /// empty list], the first call skips A, opens B's list and yields p1 with pc 3. The second
      /// call yields p2. The third call exhausts B's list and disposes it, opens C's empty list and
      /// disposes it too, runs out of silk objects, and returns 0 with pc 4.
      /// </summary>
      public override int GenerateNext(
        ref IEnumerable<Tuple<CFEngineObject, CFEngineObject>> next)
      {
        // State map: 0 not started, 1 walking silk_objects, 2 inner pad list just opened, 3 inner
        // list mid-yield, 4 finished. A finished sequence keeps returning 0 with a null current,
        // however often it is called.
        if (this.pc == 4)
        {
          this.current = null;
          return 0;
        }
        if (this.pc != 1)
        {
          // pc 2 is set only between opening an inner list and yielding from it, so reaching here
          // in that state means the inner list must be closed before the outer walk resumes.
          if (this.pc == 2)
          {
            this.pc = 1;
            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<Tuple<CFEngineObject, CFEngineObject>>>(this.pairEnum);
            this.pairEnum = null;
          }
          else if (this.pc != 3)
          {
            // A null silk_objects array throws at this point on the first call.
            this.silkEnum = ((IEnumerable<CFEngineObject>) this.silk_objects).GetEnumerator();
            this.pc = 1;
          }
          // pc 3 means the inner enumerator has already yielded, so the loop skips the outer
          // MoveNext and resumes the current silk object's pad list instead of advancing past it.
          while (this.pc == 3 || this.silkEnum.MoveNext())
          {
            if (this.pc != 3)
            {
              CFEngineObject silkObj = this.silkEnum.Current;
              // Non-thick silk objects are skipped without calling GetOverlappedCopperPads, so
              // that callback only ever sees thick traces.
              if (!this.IsThickTrace.Invoke(silkObj))
                continue;
              // The pairs come from the callback's list for one silk object at a time, flattened
              // in silk_objects order. An empty list yields nothing and falls through to dispose
              // it.
              this.pairEnum = ((IEnumerable<Tuple<CFEngineObject, CFEngineObject>>) this.GetOverlappedCopperPads.Invoke(silkObj)).GetEnumerator();
              // State 2 marks a list as opened but not yet yielded from. If no yield follows, the
              // next entry knows to dispose the list.
              this.pc = 2;
            }
            // Reached both for a newly opened list and on resuming in state 3, so one MoveNext
            // serves both cases.
            if (this.pairEnum.MoveNext())
            {
              this.pc = 3;
              // The pair is stored before returning, because the caller reads it through
              // LastGenerated and not through next.
              this.current = this.pairEnum.Current;
              return 1;
            }
            // Inner list exhausted. Dispose it before the next outer MoveNext so at most one inner
            // enumerator is ever open.
            this.pc = 1;
            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<Tuple<CFEngineObject, CFEngineObject>>>(this.pairEnum);
            this.pairEnum = null;
          }
        }
        // Reached when the outer enumerator runs out. Both enumerators are released and current is
        // cleared so LastGenerated reports null after the end.
        this.pc = 4;
        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.silkEnum);
        this.silkEnum = null;
        this.current = null;
        return 0;
      }

      public override void Close()
      {
        // Holds the last failure from a Dispose call, so cleanup still runs to the end before
        // anything is thrown.
        Exception exception = null;
        // The loop runs until pc reaches 4. If a Dispose throws, the next pass sees pc already
        // moved on and does not dispose that enumerator again. Only the last exception caught is
        // rethrown, after cleanup is done.
        while (this.pc != 4)
        {
          try
          {
            // In state 0 nothing has been opened, so the pass only moves pc to 4 and clears
            // current.
            if (this.pc != 0)
            {
              // Any state other than 0 or 1 (2 or 3) has an inner enumerator open. It is disposed
              // before the outer one so that nested resources are released innermost first.
              if (this.pc != 1)
              {
                // pc is lowered to 1 before disposing, so if this Dispose throws, the next pass
                // skips straight to the outer enumerator.
                this.pc = 1;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<Tuple<CFEngineObject, CFEngineObject>>>(this.pairEnum);
              }
              // pc reaches 4 before the outer Dispose, so a throw here ends the loop instead of
              // trying the dispose again.
              this.pc = 4;
              LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.silkEnum);
            }
            this.pc = 4;
            this.current = null;
          }
          catch (Exception ex)
          {
            // Non-Exception throws from other languages arrive wrapped. They are unwrapped so the
            // caller sees the original object.
            exception = ex is RuntimeWrappedException ? (Exception) ((RuntimeWrappedException) ex).WrappedException : ex;
          }
        }
        if (exception != null)
          throw exception;
      }

      public override bool CheckClose
      {
        get
        {
          // Cleanup is needed only once enumeration has started and not yet finished. State 0 has
          // opened nothing, and state 4 has already disposed everything.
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

      /// <summary>
      /// Exposes current, which is null before the first yield, after the end, and after Close.
      /// </summary>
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
        // Each new enumerator starts at state 0 with no open enumerators, so the same sequence can
        // be enumerated again and again independently.
        return new DesignRuleHelpers.ThickTraceOverlapSequence(this.silk_objects, this.IsThickTrace, this.GetOverlappedCopperPads, null, null, 0, null);
      }
    }

    /// <summary>
    /// Yields, in array order, the silk objects whose kernel object still exists. The states are 0
    /// not started, 1 walking, 2 just yielded and 3 finished. With no inner list, only the one
    /// array enumerator is ever open.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class SilkObjectExistsSequence : GeneratedSequenceBase<CFEngineObject>
    {
      /// <summary>
      /// Only the reference is stored. The array is read lazily, once for each pass.
      /// </summary>
      public CFEngineObject[] silk_objects;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<CFEngineObject> @enum;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int pc;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public CFEngineObject current;

      public SilkObjectExistsSequence(
        CFEngineObject[] silk_objects,
        IEnumerator<CFEngineObject> @enum,
        int pc,
        CFEngineObject current)
      {
        this.silk_objects = silk_objects;
        this.@enum = @enum;
        this.pc = pc;
        this.current = current;
      }

      /// <summary>
      /// Returns 1 with current set to the next kept object, or 0 once the array is exhausted.
      /// Example: for [X whose kernel object is gone, Y that exists], the first call skips X,
      /// yields Y and sets pc to 2. The second call resumes the same loop, finds no more elements,
      /// and returns 0 with pc 3.
      /// </summary>
      public override int GenerateNext(ref IEnumerable<CFEngineObject> next)
      {
        if (this.pc == 3)
        {
          this.current = null;
          return 0;
        }
        if (this.pc != 1)
        {
          if (this.pc != 2)
          {
            // This runs only from state 0. State 2 resumes the loop with the enumerator it already
            // has.
            this.@enum = ((IEnumerable<CFEngineObject>) this.silk_objects).GetEnumerator();
            this.pc = 1;
          }
          while (this.@enum.MoveNext())
          {
            CFEngineObject obj = this.@enum.Current;
            // Objects whose kernel object no longer exists are skipped silently and never reach
            // the overlap checks.
            if (obj.KernelObjectExists)
            {
              this.pc = 2;
              this.current = obj;
              return 1;
            }
          }
        }
        // Reached both when the walk ends and on any call made in state 1. The enumerator is
        // disposed and released here, so later calls return 0 at the top.
        this.pc = 3;
        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.@enum);
        this.@enum = null;
        this.current = null;
        return 0;
      }

      public override void Close()
      {
        Exception exception = null;
        // Only the one array enumerator can be open, so cleanup is a single Dispose. Any exception
        // is rethrown once pc is 3.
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
            exception = ex is RuntimeWrappedException ? (Exception) ((RuntimeWrappedException) ex).WrappedException : ex;
          }
        }
        if (exception != null)
          throw exception;
      }

      /// <summary>
      /// True only in states 1 and 2, the states in which the array enumerator is open.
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

      /// <summary>
      /// Null before the first yield and again after the end or after Close.
      /// </summary>
      public override CFEngineObject LastGenerated
      {
        [DebuggerNonUserCode]
        get
        {
          return this.current;
        }
      }

      [DebuggerNonUserCode]
      public override IEnumerator<CFEngineObject> GetFreshEnumerator()
      {
        // Each call starts an independent pass at state 0 over the same array.
        return new DesignRuleHelpers.SilkObjectExistsSequence(this.silk_objects, null, 0, null);
      }
    }

    /// <summary>
    /// Yields, in array order, the copper objects that are pads whose master is not a via. It runs
    /// the same three-state machine as SilkObjectExistsSequence.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class CopperPadNonViaSequence : GeneratedSequenceBase<CFEngineObject>
    {
      /// <summary>
      /// Only the reference is stored, and it is read afresh on each pass.
      /// </summary>
      public CFEngineObject[] copper_objects;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<CFEngineObject> @enum;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int pc;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public CFEngineObject current;

      public CopperPadNonViaSequence(
        CFEngineObject[] copper_objects,
        IEnumerator<CFEngineObject> @enum,
        int pc,
        CFEngineObject current)
      {
        this.copper_objects = copper_objects;
        this.@enum = @enum;
        this.pc = pc;
        this.current = current;
      }

      /// <summary>
      /// Returns 1 with current set to the next matching pad, or 0 at the end. State 2 resumes the
      /// loop without restarting the array.
      /// </summary>
      public override int GenerateNext(ref IEnumerable<CFEngineObject> next)
      {
        if (this.pc == 3)
        {
          this.current = null;
          return 0;
        }
        if (this.pc != 1)
        {
          if (this.pc != 2)
          {
            this.@enum = ((IEnumerable<CFEngineObject>) this.copper_objects).GetEnumerator();
            this.pc = 1;
          }
          while (this.@enum.MoveNext())
          {
            // The && short-circuits, so master is read only for objects whose IsPad is true. Other
            // objects never touch it.
            CFEngineObject obj = this.@enum.Current;
            // Existence is not checked here, unlike the text and trace filters.
            if (obj.IsPad && !obj.master.IsVia)
            {
              this.pc = 2;
              this.current = obj;
              return 1;
            }
          }
        }
        // After this point every later call returns 0 from the check at the top until a fresh
        // enumerator is taken.
        this.pc = 3;
        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.@enum);
        this.@enum = null;
        this.current = null;
        return 0;
      }

      public override void Close()
      {
        Exception exception = null;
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
            exception = ex is RuntimeWrappedException ? (Exception) ((RuntimeWrappedException) ex).WrappedException : ex;
          }
        }
        if (exception != null)
          throw exception;
      }

      /// <summary>
      /// States 1 and 2 hold an open array enumerator that Close must dispose.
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

      public override CFEngineObject LastGenerated
      {
        [DebuggerNonUserCode]
        get
        {
          return this.current;
        }
      }

      [DebuggerNonUserCode]
      public override IEnumerator<CFEngineObject> GetFreshEnumerator()
      {
        // A fresh pass starts at state 0 and ignores any pass still in progress.
        return new DesignRuleHelpers.CopperPadNonViaSequence(this.copper_objects, null, 0, null);
      }
    }

    /// <summary>
    /// Yields, in array order, the copper objects that are text and whose kernel object still
    /// exists. It uses the same three-state machine as the other filters.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class CopperTextExistsSequence : GeneratedSequenceBase<CFEngineObject>
    {
      public CFEngineObject[] copper_objects;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<CFEngineObject> @enum;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int pc;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public CFEngineObject current;

      public CopperTextExistsSequence(
        CFEngineObject[] copper_objects,
        IEnumerator<CFEngineObject> @enum,
        int pc,
        CFEngineObject current)
      {
        this.copper_objects = copper_objects;
        this.@enum = @enum;
        this.pc = pc;
        this.current = current;
      }

      /// <summary>
      /// Returns 1 with current set to the next match, or 0 once the array is exhausted.
      /// </summary>
      public override int GenerateNext(ref IEnumerable<CFEngineObject> next)
      {
        if (this.pc == 3)
        {
          this.current = null;
          return 0;
        }
        if (this.pc != 1)
        {
          if (this.pc != 2)
          {
            this.@enum = ((IEnumerable<CFEngineObject>) this.copper_objects).GetEnumerator();
            this.pc = 1;
          }
          while (this.@enum.MoveNext())
          {
            CFEngineObject obj = this.@enum.Current;
            // IsText is tested first, so existence is queried only for text objects.
            if (obj.IsText && obj.KernelObjectExists)
            {
              this.pc = 2;
              this.current = obj;
              return 1;
            }
          }
        }
        this.pc = 3;
        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.@enum);
        this.@enum = null;
        this.current = null;
        return 0;
      }

      public override void Close()
      {
        Exception exception = null;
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
            exception = ex is RuntimeWrappedException ? (Exception) ((RuntimeWrappedException) ex).WrappedException : ex;
          }
        }
        if (exception != null)
          throw exception;
      }

      /// <summary>
      /// True only in states 1 and 2, while the array enumerator is open.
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

      public override CFEngineObject LastGenerated
      {
        [DebuggerNonUserCode]
        get
        {
          return this.current;
        }
      }

      [DebuggerNonUserCode]
      public override IEnumerator<CFEngineObject> GetFreshEnumerator()
      {
        // Each call starts an independent pass from state 0.
        return new DesignRuleHelpers.CopperTextExistsSequence(this.copper_objects, null, 0, null);
      }
    }

    /// <summary>
    /// Yields, in array order, the copper objects that are text or traces and whose kernel object
    /// still exists. It uses the same three-state machine as the other filters.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class TextOrTraceExistsSequence : GeneratedSequenceBase<CFEngineObject>
    {
      public CFEngineObject[] copper_objects;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<CFEngineObject> @enum;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int pc;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public CFEngineObject current;

      public TextOrTraceExistsSequence(
        CFEngineObject[] copper_objects,
        IEnumerator<CFEngineObject> @enum,
        int pc,
        CFEngineObject current)
      {
        this.copper_objects = copper_objects;
        this.@enum = @enum;
        this.pc = pc;
        this.current = current;
      }

      /// <summary>
      /// Returns 1 with current set to the next match, or 0 at the end. State 2 resumes the
      /// existing enumerator.
      /// </summary>
      public override int GenerateNext(ref IEnumerable<CFEngineObject> next)
      {
        if (this.pc == 3)
        {
          this.current = null;
          return 0;
        }
        if (this.pc != 1)
        {
          if (this.pc != 2)
          {
            this.@enum = ((IEnumerable<CFEngineObject>) this.copper_objects).GetEnumerator();
            this.pc = 1;
          }
          while (this.@enum.MoveNext())
          {
            CFEngineObject obj = this.@enum.Current;
            // The parentheses group the type test before the existence test. Without them the &&
            // would bind to IsTrace alone, and text would pass whether or not it still existed.
            if ((obj.IsText || obj.IsTrace) && obj.KernelObjectExists)
            {
              this.pc = 2;
              this.current = obj;
              return 1;
            }
          }
        }
        this.pc = 3;
        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<CFEngineObject>>(this.@enum);
        this.@enum = null;
        this.current = null;
        return 0;
      }

      public override void Close()
      {
        Exception exception = null;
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
            exception = ex is RuntimeWrappedException ? (Exception) ((RuntimeWrappedException) ex).WrappedException : ex;
          }
        }
        if (exception != null)
          throw exception;
      }

      /// <summary>
      /// True only in states 1 and 2, while the array enumerator is open.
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

      public override CFEngineObject LastGenerated
      {
        [DebuggerNonUserCode]
        get
        {
          return this.current;
        }
      }

      [DebuggerNonUserCode]
      public override IEnumerator<CFEngineObject> GetFreshEnumerator()
      {
        // Each call starts an independent pass from state 0.
        return new DesignRuleHelpers.TextOrTraceExistsSequence(this.copper_objects, null, 0, null);
      }
    }

    /// <summary>
    /// A function object that holds no state and calls CalcBoundRect on an object for its side
    /// effect. One shared instance serves all callers.
    /// </summary>
    [Serializable]
    internal sealed class BoundRectRecalc : FSharpFunc<CFEngineObject, Unit>
    {
      /// <summary>
      /// Set once in the static constructor and shared from then on.
      /// </summary>
      internal static readonly DesignRuleHelpers.BoundRectRecalc Instance;

      [DebuggerNonUserCode]
      internal BoundRectRecalc()
      {
      }

      public override Unit Invoke(CFEngineObject obj)
      {
        obj.CalcBoundRect();
        // Null is how F# represents the unit value. Callers get no result, only the side effect.
        return null;
      }

      static BoundRectRecalc()
      {
        DesignRuleHelpers.BoundRectRecalc.Instance = new DesignRuleHelpers.BoundRectRecalc();
      }
    }

    /// <summary>
    /// A two-argument step for a fold over objects. Because it derives from OptimizedClosures, the
    /// fold can pass both arguments in one call.
    /// </summary>
    [Serializable]
    internal sealed class BoundRectUnion : OptimizedClosures.FSharpFunc<FRECTD, CFEngineObject, FRECTD>
    {
      internal static readonly DesignRuleHelpers.BoundRectUnion Instance;

      [DebuggerNonUserCode]
      internal BoundRectUnion()
      {
      }

      /// <summary>
      /// One step of a fold. It returns the union of the running rectangle with the object's
      /// temporary bounding rectangle, so the starting rectangle given to the fold is always
      /// included in the result.
      /// </summary>
      public override FRECTD Invoke(FRECTD rect, CFEngineObject obj)
      {
        // Reads GetTempBoundRect as it stands and never calls CalcBoundRect, so any recalculation
        // has to happen in a separate pass such as BoundRectRecalc.
        return rect.UnionWith(obj.GetTempBoundRect);
      }

      static BoundRectUnion()
      {
        DesignRuleHelpers.BoundRectUnion.Instance = new DesignRuleHelpers.BoundRectUnion();
      }
    }

    /// <summary>
    /// Has the same body as BoundRectRecalc. It is a separate type with its own shared Instance.
    /// </summary>
    [Serializable]
    internal sealed class BoundRectRecalcCopy : FSharpFunc<CFEngineObject, Unit>
    {
      internal static readonly DesignRuleHelpers.BoundRectRecalcCopy Instance;

      [DebuggerNonUserCode]
      internal BoundRectRecalcCopy()
      {
      }

      public override Unit Invoke(CFEngineObject obj)
      {
        obj.CalcBoundRect();
        return null;
      }

      static BoundRectRecalcCopy()
      {
        DesignRuleHelpers.BoundRectRecalcCopy.Instance = new DesignRuleHelpers.BoundRectRecalcCopy();
      }
    }

    /// <summary>
    /// Has the same body as BoundRectUnion, including the union with GetTempBoundRect. It is a
    /// separate type with its own shared Instance.
    /// </summary>
    [Serializable]
    internal sealed class BoundRectUnionCopy : OptimizedClosures.FSharpFunc<FRECTD, CFEngineObject, FRECTD>
    {
      internal static readonly DesignRuleHelpers.BoundRectUnionCopy Instance;

      [DebuggerNonUserCode]
      internal BoundRectUnionCopy()
      {
      }

      public override FRECTD Invoke(FRECTD rect, CFEngineObject obj)
      {
        return rect.UnionWith(obj.GetTempBoundRect);
      }

      static BoundRectUnionCopy()
      {
        DesignRuleHelpers.BoundRectUnionCopy.Instance = new DesignRuleHelpers.BoundRectUnionCopy();
      }
    }

    /// <summary>
    /// Forwards each integer to InnerAction and returns its result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class IntActionWrapper : FSharpFunc<int, Unit>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, Unit> InnerAction;

      [DebuggerNonUserCode]
      internal IntActionWrapper(FSharpFunc<int, Unit> InnerAction)
      {
        this.InnerAction = InnerAction;
      }

      public override Unit Invoke(int value)
      {
        return this.InnerAction.Invoke(value);
      }
    }

    /// <summary>
    /// Adapts a curried two-integer action. Invoke(a) calls InnerAction with a at once and wraps
    /// the function it returns. Example: Invoke(3).Invoke(5) calls InnerAction.Invoke(3) once, then
    /// calls the function it returned with 5.
    /// </summary>
    [Serializable]
    internal sealed class CurriedIntAction : FSharpFunc<int, FSharpFunc<int, Unit>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, Unit>> InnerAction;

      [DebuggerNonUserCode]
      internal CurriedIntAction(FSharpFunc<int, FSharpFunc<int, Unit>> InnerAction)
      {
        this.InnerAction = InnerAction;
      }

      public override FSharpFunc<int, Unit> Invoke(int value)
      {
        FSharpFunc<int, Unit> inner = this.InnerAction.Invoke(value);
        // A new wrapper is allocated on every call, even when the same value is passed again.
        return new DesignRuleHelpers.IntActionWrapper(inner);
      }
    }

    [Serializable]
    internal sealed partial class IntActionHolder : FSharpFunc<int, Unit>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, Unit> InnerAction;
    }
  }
}
