// Stand-in for the native CAD program: its layout improvement run over the board of Board.cs. It
// finds the free trace ends and the points where three traces meet and calls the engine's
// CFLayoutImprover there, with the board's callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using FENGINE;
using FKERNEL;

public partial class Board
{
    public CFLayoutImprover NewLayoutImprover()
    {
        return new CFLayoutImprover(Handle, IsIllegalToSimplify, IsLineCloseToBoardContour, IsAddedByRouter, IsKeyPointOrPadConnected, AddToInvolvedTraces, DeleteTrace, GetUndoPos, UndoChanges, IsGapOrIntersecViolation);
    }

    IEnumerable<Item> CopperTraces => Live(Items).Where(i => i.Type == "trace" && i.Layer != null && i.Layer.IsCopper);

    /// <summary>
    /// The improve job: removes the traces hanging from every free trace end, then fixes the acute
    /// angle of every point where three traces meet. Returns what was done, one line each.
    /// </summary>
    public List<string> Improve()
    {
        var improver = NewLayoutImprover();
        var report = new List<string>();
        foreach (var trace in CopperTraces.ToList())
            foreach (bool atEnd in new[] { false, true })
            {
                var line = (CFKernel1DLine)trace.Kernel;
                var free = atEnd ? line.GetEndConnectedPoint() : line.GetConnectedPoint();
                if (trace.Deleted || LinesAt(free.nthis).Count() != 1 || PadAt(free.nthis) != null)
                    continue;
                // The engine walks a hanging chain from the point it hangs from: go back along the
                // chain, through points joining two traces, to that point.
                var point = line.GetOtherPoint(free);
                List<Item> lines;
                while (PadAt(point.nthis) == null && (lines = LinesAt(point.nthis).ToList()).Count == 2)
                {
                    line = (CFKernel1DLine)(lines[0].Kernel == line ? lines[1] : lines[0]).Kernel;
                    point = line.GetOtherPoint(point);
                }
                int involved = InvolvedTraces.Count;
                improver.TryToRemoveHangingTraces(point, line);
                foreach (var handle in InvolvedTraces.Skip(involved))
                {
                    var deleted = Find(handle);
                    report.Add("deleted " + Describe(deleted) + " " + Fmt(deleted.At) + "-" + Fmt(deleted.To));
                }
            }
        var junctions = CopperTraces.SelectMany(t => new[] { ((CFKernel1DLine)t.Kernel).GetConnectedPoint(), ((CFKernel1DLine)t.Kernel).GetEndConnectedPoint() })
            .Distinct().Where(p => LinesAt(p.nthis).Count() == 3).ToList();
        foreach (var junction in junctions)
        {
            var lines = LinesAt(junction.nthis).ToList();
            if (lines.Count != 3)
                continue;
            var old = junction.position;
            int logged = Log.Count;
            improver.FixAcuteAngle(junction);
            var common = new[] { lines[0].At, lines[0].To }.First(p => Same(p, lines[1].At) || Same(p, lines[1].To));
            if (Log.Skip(logged).Contains("undo"))
                report.Add("junction " + Fmt(old) + " not moved: the move gave a gap or intersection violation and was undone");
            else if (!Same(common, old))
                report.Add("moved junction " + Fmt(old) + " -> " + Fmt(common));
        }
        return report;
    }
}
