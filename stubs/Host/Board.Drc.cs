// Stand-in for the native CAD program (continued from Board.cs): what its design rule check hands
// the engine's CFDesignRuleCheck: the check itself with the error callback, and the object sets its
// checks take (silk and copper objects, unplated and plated holes).
using System.Linq;
using FENGINE;

public partial class Board
{
    /// <summary>
    /// A design rule check on this board that reports each error to onError. The check reads the
    /// master of every silk object and pad it is given (footprint or via); here an object that
    /// belongs to neither is its own master.
    /// </summary>
    public CFDesignRuleCheck NewDesignRuleCheck(DesignRuleCheckAddErrorDelegate onError)
    {
        foreach (var item in Items.Where(i => i.Master == null && i.Type != "footprint" && i.Type != "via"))
            item.Engine.master = item.Engine;
        keep.Add(onError);
        return new CFDesignRuleCheck(NewHandle(), Engine, Func, onError);
    }

    /// <summary>Objects on a silk layer (footprint ones included).</summary>
    public CFEngineObject[] SilkObjects => Live(Items).Where(i => i.Layer?.Kind == "silk").Select(i => i.Engine).ToArray();

    /// <summary>Traces, pads (via pads included) and texts on a copper layer.</summary>
    public CFEngineObject[] CopperObjects => Live(Items).Where(i => (i.Type == "trace" || i.Type == "pad" || i.Type == "text") && i.Layers.Any(l => l.IsCopper)).Select(i => i.Engine).ToArray();

    /// <summary>Unplated holes: circles on a board layer.</summary>
    public CFEngineCircle[] NpthHoles => Live(Items).Where(i => i.Type == "circle" && i.Layer?.Kind == "board").Select(i => (CFEngineCircle)i.Engine).ToArray();

    /// <summary>Plated holes: the drills of pads and vias.</summary>
    public CFEngineHole[] PthHoles => Live(Items).Where(i => i.HoleItem != null && !i.HoleItem.Deleted).Select(i => (CFEngineHole)i.HoleItem.Engine).Distinct().ToArray();
}
