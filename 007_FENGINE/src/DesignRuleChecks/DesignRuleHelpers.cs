/*
 * These are the function objects and lazy sequences that a design rule check uses over engine
 * objects. They recompute bounding rectangles, fold objects into a rectangle union, pick the trace
 * objects out of an outline, and find traces fully hidden under another trace through the board
 * cells they share. They also yield zero-length lines alongside the lines hidden under each line,
 * replay a sequence, and delete objects through the engine. Each sequence is a
 * GeneratedSequenceBase state machine: GenerateNext returns 1 with LastGenerated set, or 0 at the
 * end, and Close disposes whatever enumerators are still open. CollectHiddenLinesFunc drains
 * HiddenCellLinesSequence into a list, which ZeroLengthAndHiddenSequence takes as its
 * GetLinesHiddenUnder function.
 */
namespace DesignRuleChecks
{
  static partial class DesignRuleHelpers
  {
    /// <summary>
    /// Single-argument function object that recomputes an object's bounding rectangle in place and
    /// yields unit.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BoundRectCalculator : global::Microsoft.FSharp.Core.FSharpFunc<global::FENGINE.CFEngineObject, global::Microsoft.FSharp.Core.Unit>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal BoundRectCalculator()
      {
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(global::FENGINE.CFEngineObject obj)
      {
        // The result lives on the object itself, so callers must run this before reading its
        // rectangle.
        obj.CalcBoundRect();
        // FSharp.Core represents the unit value as null, so null is the normal return here.
        return null;
      }
      /// <summary>
      /// The closure holds no state, so this one shared instance serves every caller.
      /// </summary>
      internal static readonly global::DesignRuleChecks.DesignRuleHelpers.BoundRectCalculator Instance = new global::DesignRuleChecks.DesignRuleHelpers.BoundRectCalculator();
    }

    /// <summary>
    /// Two-argument function with the (rectangle, object) -&gt; rectangle shape of a fold step;
    /// each call merges one object into the rectangle accumulated so far.
    /// </summary>
    [global::System.Serializable]
    internal sealed class UnionRectsFunc : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::FGLOBAL.FRECTD, global::FENGINE.CFEngineObject, global::FGLOBAL.FRECTD>
    {
      /// <summary>
      /// Check instance whose UnionRects does the actual merge.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::FENGINE.CFDesignRuleCheck RuleCheck;

      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal UnionRectsFunc(global::FENGINE.CFDesignRuleCheck ruleCheck)
      {
        this.RuleCheck = ruleCheck;
      }

      public override global::FGLOBAL.FRECTD Invoke(global::FGLOBAL.FRECTD rect, global::FENGINE.CFEngineObject obj)
      {
        // Delegates entirely; how the union is formed is decided by UnionRects.
        return this.RuleCheck.UnionRects(rect, obj);
      }
    }

    /// <summary>
    /// Lazily yields the elements of outline_objects whose IsTrace is true, in array order. State
    /// is 0 before the first call, 1 while the enumerator is open, 2 just after a yield and 3 once
    /// finished.
    /// </summary>
    [global::System.Serializable]
    internal sealed class OutlineTraceSequence : global::Microsoft.FSharp.Core.CompilerServices.GeneratedSequenceBase<global::FENGINE.CFEngineObject>
    {
      /// <summary>
      /// Source array, kept so GetFreshEnumerator can start an independent pass over it.
      /// </summary>
      public global::FENGINE.CFEngineObject[] outline_objects;
      /// <summary>
      /// Enumerator over outline_objects; it is opened on the first GenerateNext and disposed by
      /// Finish or Close.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject> @enum;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public int State;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::FENGINE.CFEngineObject current;

      /// <summary>
      /// Fresh instances pass pc 0 and null enumerator and current, so the first GenerateNext opens
      /// the enumerator.
      /// </summary>
      public OutlineTraceSequence(global::FENGINE.CFEngineObject[] outline_objects, global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject> @enum, int pc, global::FENGINE.CFEngineObject current)
      {
        this.outline_objects = outline_objects;
        this.@enum = @enum;
        this.State = pc;
        this.current = current;
      }

      /// <summary>
      /// Example with objects [A trace, B non-trace, C trace]: the first call opens the enumerator
      /// and yields A (state 2). The second skips B and yields C. The third exhausts the array,
      /// Finish sets state 3 and it returns 0, as does every later call.
      /// </summary>
      public override int GenerateNext(ref global::System.Collections.Generic.IEnumerable<global::FENGINE.CFEngineObject> next)
      {
        switch (this.State)
        {
          // State 1 only remains if an earlier call left the loop without yielding, for instance
          // by an exception from MoveNext, so the sequence simply ends.
          case 1:
            return this.Finish();
          // Resume the loop right after the item yielded last time.
          case 2:
            break;
          case 3:
            this.current = null;
            return 0;
          default:
            // Viewing the array as IEnumerable<T> gives a generic enumerator that Finish and Close
            // can dispose.
            this.@enum = ((global::System.Collections.Generic.IEnumerable<global::FENGINE.CFEngineObject>)this.outline_objects).GetEnumerator();
            this.State = 1;
            break;
        }
        while (this.@enum.MoveNext())
        {
          global::FENGINE.CFEngineObject obj = this.@enum.Current;
          if (obj.IsTrace)
          {
            // State 2 is recorded before returning so the next call continues the same enumerator
            // instead of restarting.
            this.State = 2;
            this.current = obj;
            return 1;
          }
        }
        return this.Finish();
      }

      /// <summary>
      /// State becomes 3 before Dispose runs, so even if Dispose throws, Close and CheckClose
      /// already treat the sequence as finished.
      /// </summary>
      private int Finish()
      {
        this.State = 3;
        global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject>>(this.@enum);
        this.@enum = null;
        this.current = null;
        return 0;
      }

      /// <summary>
      /// Loops until state 3 and keeps any exception from Dispose. It rethrows that exception only
      /// after the state is final, so a failing Dispose cannot leave the loop spinning.
      /// </summary>
      public override void Close()
      {
        global::System.Exception error = null;
        while (this.State != 3)
        {
          try
          {
            // State 0 means no enumerator was ever opened, so there is nothing to dispose.
            if (this.State != 0)
            {
              this.State = 3;
              global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject>>(this.@enum);
            }
            this.State = 3;
            this.current = null;
          }
          catch (global::System.Exception ex)
          {
            error = ex;
          }
        }
        if (error != null)
        {
          throw error;
        }
      }

      /// <summary>
      /// True only in states 1 and 2, when an enumerator may still be open and Close has work to
      /// do.
      /// </summary>
      public override bool CheckClose
      {
        get
        {
          return this.State != 0 && this.State != 3;
        }
      }

      /// <summary>
      /// Item stored by the latest GenerateNext that returned 1; it is null after Finish or Close.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode()]
      public override global::FENGINE.CFEngineObject LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode()]
      public override global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject> GetFreshEnumerator()
      {
        // A new instance in state 0 over the same array, so separate enumerations never share
        // position.
        return new global::DesignRuleChecks.DesignRuleHelpers.OutlineTraceSequence(this.outline_objects, null, 0, null);
      }
    }

    /// <summary>
    /// For one line, walks the board cell indexes in line.Cells and scans each cell's object list
    /// in m_BoardCells. It yields every other object that IsFirstLineFullyHiddenUnderSecond reports
    /// as hidden under the line. A candidate is checked once per shared cell, so it can be yielded
    /// more than once. States: 0 fresh, 1 between cells, 2 inside a cell, 3 just yielded, 4
    /// finished.
    /// </summary>
    [global::System.Serializable]
    internal sealed class HiddenCellLinesSequence : global::Microsoft.FSharp.Core.CompilerServices.GeneratedSequenceBase<global::FENGINE.CFEngineObject>
    {
      /// <summary>
      /// Supplies both m_BoardCells and the hidden-under test.
      /// </summary>
      public global::FENGINE.CFDesignRuleCheck RuleCheck;
      /// <summary>
      /// Line whose cells are scanned; it is also excluded from its own results.
      /// </summary>
      public global::FENGINE.CFEngineObject line;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.IEnumerator<int> cellEnum;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject> objectEnum;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public int State;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::FENGINE.CFEngineObject current;

      public HiddenCellLinesSequence(global::FENGINE.CFDesignRuleCheck ruleCheck, global::FENGINE.CFEngineObject line, global::System.Collections.Generic.IEnumerator<int> cellEnum, global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject> objectEnum, int pc, global::FENGINE.CFEngineObject current)
      {
        this.RuleCheck = ruleCheck;
        this.line = line;
        this.cellEnum = cellEnum;
        this.objectEnum = objectEnum;
        this.State = pc;
        this.current = current;
      }

      /// <summary>
      /// Example: line L has Cells [4, 9], with cell 4 holding [L, T1] and cell 9 holding [T2, T1],
      /// and only T1 is hidden under L. The first call skips L and yields T1 (state 3). The second
      /// releases cell 4, opens cell 9, skips T2 and yields T1 again. The third runs out of cells
      /// and returns 0.
      /// </summary>
      public override int GenerateNext(ref global::System.Collections.Generic.IEnumerable<global::FENGINE.CFEngineObject> next)
      {
        switch (this.State)
        {
          case 1:
            return this.Finish();
          case 2:
            // State 2 on entry means a call left while inside a cell without yielding, so that
            // cell is dropped and the next cell is taken.
            this.ReleaseCellObjects();
            break;
          case 3:
            // State 3 falls through with State still 3, so the loop skips opening a cell and
            // resumes the same objectEnum.
            break;
          case 4:
            this.current = null;
            return 0;
          default:
            this.cellEnum = ((global::System.Collections.Generic.IEnumerable<int>)this.line.Cells).GetEnumerator();
            this.State = 1;
            break;
        }
        while (true)
        {
          if (this.State == 1)
          {
            if (!this.cellEnum.MoveNext())
            {
              return this.Finish();
            }
            int cell = this.cellEnum.Current;
            // Each cell index must be a valid key into m_BoardCells, or the lookup fails here.
            this.objectEnum = ((global::System.Collections.Generic.IEnumerable<global::FENGINE.CFEngineObject>)this.RuleCheck.m_BoardCells[cell]).GetEnumerator();
            this.State = 2;
          }
          while (this.objectEnum.MoveNext())
          {
            global::FENGINE.CFEngineObject candidate = this.objectEnum.Current;
            // F# generic equality keeps the line from being compared with itself.
            if (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::FENGINE.CFEngineObject>(candidate, this.line))
            {
              // Both objects are unboxed to CFEngineTrace, which throws if either is not a trace.
              global::FENGINE.CFEngineTrace candidateTrace = global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::FENGINE.CFEngineTrace>(candidate);
              global::FENGINE.CFEngineTrace lineTrace = global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::FENGINE.CFEngineTrace>(this.line);
              // Candidate is passed first and line second, so the results are traces hidden under
              // the line, not the reverse.
              if (this.RuleCheck.IsFirstLineFullyHiddenUnderSecond(candidateTrace, lineTrace))
              {
                this.State = 3;
                this.current = candidate;
                return 1;
              }
            }
          }
          // Current cell exhausted: release its enumerator and return to state 1 so the loop opens
          // the next cell.
          this.ReleaseCellObjects();
        }
      }

      /// <summary>
      /// State drops to 1 before Dispose, so a throwing Dispose still leaves the machine at the
      /// cell level.
      /// </summary>
      private void ReleaseCellObjects()
      {
        this.State = 1;
        global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject>>(this.objectEnum);
        this.objectEnum = null;
      }

      /// <summary>
      /// Disposes only the cell enumerator; any object enumerator was already released by the time
      /// the cells run out.
      /// </summary>
      private int Finish()
      {
        this.State = 4;
        global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<global::System.Collections.Generic.IEnumerator<int>>(this.cellEnum);
        this.cellEnum = null;
        this.current = null;
        return 0;
      }

      /// <summary>
      /// Unwinds from the inside out: states 2 and 3 dispose the object enumerator and drop to 1,
      /// then state 1 disposes the cell enumerator and ends at 4. State 0 skips both.
      /// </summary>
      public override void Close()
      {
        global::System.Exception error = null;
        while (this.State != 4)
        {
          try
          {
            if (this.State == 2 || this.State == 3)
            {
              this.State = 1;
              global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject>>(this.objectEnum);
            }
            if (this.State == 1)
            {
              this.State = 4;
              global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<global::System.Collections.Generic.IEnumerator<int>>(this.cellEnum);
            }
            this.State = 4;
            this.current = null;
          }
          catch (global::System.Exception ex)
          {
            error = ex;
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
          // True only in states 1 to 3, while an enumerator may be open.
          return this.State != 0 && this.State != 4;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode()]
      public override global::FENGINE.CFEngineObject LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode()]
      public override global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject> GetFreshEnumerator()
      {
        // A fresh enumeration reuses the same check and line but starts with no enumerators open.
        return new global::DesignRuleChecks.DesignRuleHelpers.HiddenCellLinesSequence(this.RuleCheck, this.line, null, null, 0, null);
      }
    }

    /// <summary>
    /// Maps a line to an F# list of every object HiddenCellLinesSequence yields for it, including
    /// repeats.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CollectHiddenLinesFunc : global::Microsoft.FSharp.Core.FSharpFunc<global::FENGINE.CFEngineObject, global::Microsoft.FSharp.Collections.FSharpList<global::FENGINE.CFEngineObject>>
    {
      /// <summary>
      /// Check passed through to each HiddenCellLinesSequence this function creates.
      /// </summary>
      public global::FENGINE.CFDesignRuleCheck Checker;

      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal CollectHiddenLinesFunc(global::FENGINE.CFDesignRuleCheck ruleCheck)
      {
        this.Checker = ruleCheck;
      }

      public override global::Microsoft.FSharp.Collections.FSharpList<global::FENGINE.CFEngineObject> Invoke(global::FENGINE.CFEngineObject line)
      {
        // ToList drains the sequence completely before returning, so its enumerators are disposed
        // by Finish and the caller gets a finished list.
        return global::Microsoft.FSharp.Collections.SeqModule.ToList<global::FENGINE.CFEngineObject>(new global::DesignRuleChecks.DesignRuleHelpers.HiddenCellLinesSequence(this.Checker, line, null, null, 0, null));
      }
    }

    /// <summary>
    /// For each line in order, a zero-length line is yielded itself and no hidden-line lookup is
    /// done for it. Any other line is not yielded itself; instead, each object GetLinesHiddenUnder
    /// returns for it is yielded. States: 0 fresh, 1 ready for the next line, 2 just yielded a
    /// zero-length line, 3 hidden list opened, 4 just yielded a hidden line, 5 finished.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ZeroLengthAndHiddenSequence : global::Microsoft.FSharp.Core.CompilerServices.GeneratedSequenceBase<global::FENGINE.CFEngineObject>
    {
      /// <summary>
      /// Every element is unboxed to CFEngineTrace, so the array may only hold traces.
      /// </summary>
      public global::FENGINE.CFEngineObject[] lines;
      /// <summary>
      /// Lookup from a line to the objects hidden under it; CollectHiddenLinesFunc has exactly this
      /// type.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpFunc<global::FENGINE.CFEngineObject, global::Microsoft.FSharp.Collections.FSharpList<global::FENGINE.CFEngineObject>> GetLinesHiddenUnder;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject> lineEnum;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject> hiddenEnum;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public int State;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::FENGINE.CFEngineObject current;

      public ZeroLengthAndHiddenSequence(global::FENGINE.CFEngineObject[] lines, global::Microsoft.FSharp.Core.FSharpFunc<global::FENGINE.CFEngineObject, global::Microsoft.FSharp.Collections.FSharpList<global::FENGINE.CFEngineObject>> GetLinesHiddenUnder, global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject> lineEnum, global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject> hiddenEnum, int pc, global::FENGINE.CFEngineObject current)
      {
        this.lines = lines;
        this.GetLinesHiddenUnder = GetLinesHiddenUnder;
        this.lineEnum = lineEnum;
        this.hiddenEnum = hiddenEnum;
        this.State = pc;
        this.current = current;
      }

      /// <summary>
      /// Example: lines [Z with length 0, L], where GetLinesHiddenUnder(L) returns [H1, H2]. The
      /// calls yield Z, then H1, then H2, and the fourth call returns 0. An object hidden under two
      /// lines is yielded twice.
      /// </summary>
      public override int GenerateNext(ref global::System.Collections.Generic.IEnumerable<global::FENGINE.CFEngineObject> next)
      {
        switch (this.State)
        {
          case 1:
            return this.Finish();
          case 2:
            // After a zero-length line, State 2 is not 4, so the loop moves straight to the next
            // line.
            break;
          case 3:
            // A call left before reading the opened hidden list, so that list is dropped and the
            // next line is read.
            this.ReleaseHiddenLines();
            break;
          case 4:
            break;
          case 5:
            this.current = null;
            return 0;
          default:
            this.lineEnum = ((global::System.Collections.Generic.IEnumerable<global::FENGINE.CFEngineObject>)this.lines).GetEnumerator();
            this.State = 1;
            break;
        }
        while (true)
        {
          // Only state 4 means a hidden list is mid-way; every other state starts by reading the
          // next line.
          if (this.State != 4)
          {
            if (!this.lineEnum.MoveNext())
            {
              return this.Finish();
            }
            global::FENGINE.CFEngineObject lineObject = this.lineEnum.Current;
            global::FENGINE.CFEngineTrace trace = global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::FENGINE.CFEngineTrace>(lineObject);
            // Zero length is judged by NumUtils.IsZero on the trace's line length.
            if (global::FGLOBAL.NumUtils.IsZero(trace.line.length))
            {
              this.State = 2;
              this.current = lineObject;
              return 1;
            }
            // The lookup runs only for lines of nonzero length, and its list is then read one item
            // per call.
            this.hiddenEnum = ((global::System.Collections.Generic.IEnumerable<global::FENGINE.CFEngineObject>)this.GetLinesHiddenUnder.Invoke(lineObject)).GetEnumerator();
            this.State = 3;
          }
          if (this.hiddenEnum.MoveNext())
          {
            // State 4 makes the next call continue this hidden list rather than read a new line.
            this.State = 4;
            this.current = this.hiddenEnum.Current;
            return 1;
          }
          // Hidden list exhausted: dispose it and return to state 1 so the next line is read.
          this.ReleaseHiddenLines();
        }
      }

      private void ReleaseHiddenLines()
      {
        // State drops to 1 before Dispose, matching the order Close relies on.
        this.State = 1;
        global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject>>(this.hiddenEnum);
        this.hiddenEnum = null;
      }

      /// <summary>
      /// Only the line enumerator can still be open here, because every hidden list is released
      /// before the lines run out.
      /// </summary>
      private int Finish()
      {
        this.State = 5;
        global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject>>(this.lineEnum);
        this.lineEnum = null;
        this.current = null;
        return 0;
      }

      /// <summary>
      /// Unwinds from the inside out: states 3 and 4 dispose the hidden enumerator and drop to 1.
      /// States 1 and 2 hold only the line enumerator, so they dispose it and end at 5.
      /// </summary>
      public override void Close()
      {
        global::System.Exception error = null;
        while (this.State != 5)
        {
          try
          {
            if (this.State == 3 || this.State == 4)
            {
              this.State = 1;
              global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject>>(this.hiddenEnum);
            }
            if (this.State == 1 || this.State == 2)
            {
              this.State = 5;
              global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject>>(this.lineEnum);
            }
            this.State = 5;
            this.current = null;
          }
          catch (global::System.Exception ex)
          {
            error = ex;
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
          // True only in states 1 to 4, while an enumerator may be open.
          return this.State != 0 && this.State != 5;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode()]
      public override global::FENGINE.CFEngineObject LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode()]
      public override global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject> GetFreshEnumerator()
      {
        // A fresh enumeration shares the lines and the lookup function but opens its own
        // enumerators.
        return new global::DesignRuleChecks.DesignRuleHelpers.ZeroLengthAndHiddenSequence(this.lines, this.GetLinesHiddenUnder, null, null, 0, null);
      }
    }

    /// <summary>
    /// Re-yields each element of hidden_lines in order, one MoveNext per call, with no filtering.
    /// States: 0 fresh, 1 open, 2 just yielded, 3 finished.
    /// </summary>
    [global::System.Serializable]
    internal sealed class HiddenLinesSequence : global::Microsoft.FSharp.Core.CompilerServices.GeneratedSequenceBase<global::FENGINE.CFEngineObject>
    {
      /// <summary>
      /// Source sequence; GetEnumerator is called on it only at the first GenerateNext, so each
      /// fresh enumeration walks it again.
      /// </summary>
      public global::System.Collections.Generic.IEnumerable<global::FENGINE.CFEngineObject> hidden_lines;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject> @enum;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public int State;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::FENGINE.CFEngineObject current;

      public HiddenLinesSequence(global::System.Collections.Generic.IEnumerable<global::FENGINE.CFEngineObject> hidden_lines, global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject> @enum, int pc, global::FENGINE.CFEngineObject current)
      {
        this.hidden_lines = hidden_lines;
        this.@enum = @enum;
        this.State = pc;
        this.current = current;
      }

      /// <summary>
      /// No filter means no loop: each call performs exactly one MoveNext and either yields its
      /// item or finishes.
      /// </summary>
      public override int GenerateNext(ref global::System.Collections.Generic.IEnumerable<global::FENGINE.CFEngineObject> next)
      {
        switch (this.State)
        {
          case 1:
            return this.Finish();
          case 2:
            break;
          case 3:
            this.current = null;
            return 0;
          default:
            this.@enum = this.hidden_lines.GetEnumerator();
            this.State = 1;
            break;
        }
        if (this.@enum.MoveNext())
        {
          this.State = 2;
          this.current = this.@enum.Current;
          return 1;
        }
        return this.Finish();
      }

      /// <summary>
      /// State becomes 3 before Dispose, so Close sees the sequence as finished even if Dispose
      /// throws.
      /// </summary>
      private int Finish()
      {
        this.State = 3;
        global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject>>(this.@enum);
        this.@enum = null;
        this.current = null;
        return 0;
      }

      /// <summary>
      /// Disposes the source enumerator when one was opened (any state but 0) and rethrows a
      /// Dispose exception only after reaching state 3.
      /// </summary>
      public override void Close()
      {
        global::System.Exception error = null;
        while (this.State != 3)
        {
          try
          {
            if (this.State != 0)
            {
              this.State = 3;
              global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject>>(this.@enum);
            }
            this.State = 3;
            this.current = null;
          }
          catch (global::System.Exception ex)
          {
            error = ex;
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
          // True only in states 1 and 2, while the source enumerator may be open.
          return this.State != 0 && this.State != 3;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode()]
      public override global::FENGINE.CFEngineObject LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode()]
      public override global::System.Collections.Generic.IEnumerator<global::FENGINE.CFEngineObject> GetFreshEnumerator()
      {
        // The new instance starts in state 0, so it calls GetEnumerator on hidden_lines again.
        return new global::DesignRuleChecks.DesignRuleHelpers.HiddenLinesSequence(this.hidden_lines, null, 0, null);
      }
    }

    /// <summary>
    /// Deletes one object through the check's engine and then calls EndOpGeneral immediately, so
    /// every single deletion is followed by its own EndOpGeneral call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DeleteObjectFunc : global::Microsoft.FSharp.Core.FSharpFunc<global::FENGINE.CFEngineObject, global::Microsoft.FSharp.Core.Unit>
    {
      /// <summary>
      /// Check whose m_Engine carries out the deletion.
      /// </summary>
      public global::FENGINE.CFDesignRuleCheck RuleCheck;

      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal DeleteObjectFunc(global::FENGINE.CFDesignRuleCheck ruleCheck)
      {
        this.RuleCheck = ruleCheck;
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(global::FENGINE.CFEngineObject obj)
      {
        // The engine receives the object's nthis value, not the object itself.
        this.RuleCheck.m_Engine.DeleteObject(obj.nthis);
        // Runs only after DeleteObject returns, once per deleted object.
        this.RuleCheck.m_Engine.EndOpGeneral();
        return null;
      }
    }

    /// <summary>
    /// Forwards each call unchanged to the function stored in DeleteObject and adds no behavior of
    /// its own.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DeleteObjectWrapper : global::Microsoft.FSharp.Core.FSharpFunc<global::FENGINE.CFEngineObject, global::Microsoft.FSharp.Core.Unit>
    {
      /// <summary>
      /// Wrapped function; it alone decides what deletion does, for example a DeleteObjectFunc.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpFunc<global::FENGINE.CFEngineObject, global::Microsoft.FSharp.Core.Unit> DeleteObject;

      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal DeleteObjectWrapper(global::Microsoft.FSharp.Core.FSharpFunc<global::FENGINE.CFEngineObject, global::Microsoft.FSharp.Core.Unit> DeleteObject)
      {
        this.DeleteObject = DeleteObject;
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(global::FENGINE.CFEngineObject obj)
      {
        return this.DeleteObject.Invoke(obj);
      }
    }

    [global::System.Serializable]
    internal sealed partial class SmallCircleFilter : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::System.Tuple<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::FENGINE.CFEngineObject, global::System.Tuple<double, double>, global::System.Tuple<double, double>>>, global::Microsoft.FSharp.Collections.FSharpList<global::FENGINE.CFEngineObject>>, global::FENGINE.CFEngineObject, global::System.Tuple<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::FENGINE.CFEngineObject, global::System.Tuple<double, double>, global::System.Tuple<double, double>>>, global::Microsoft.FSharp.Collections.FSharpList<global::FENGINE.CFEngineObject>>>
    {
      /// <summary>
      /// Threshold captured when the filter is built and kept for its whole lifetime. The filter
      /// has a fold-step shape: it takes a pair of lists (objects with two double pairs, plain
      /// objects) plus one object and returns the updated pair.
      /// </summary>
      public double SMALL_CIRCLE_LIMIT;

      /// <summary>
      /// Only stores the limit; each filter instance keeps its own copy of it.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal SmallCircleFilter(double SMALL_CIRCLE_LIMIT)
      {
        this.SMALL_CIRCLE_LIMIT = SMALL_CIRCLE_LIMIT;
      }
    }
  }
}
