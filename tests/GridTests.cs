/*
 * Checks GridDeducer, which derives a grid step from where objects sit on a parsed board and
 * returns default_step when no step can be found. Deduce builds a throw-away board from JSON
 * object snippets, and Pad writes each pad's coordinates with the invariant culture so decimals
 * keep their dot.
 */
using System;
using System.Linq;
using FGLOBAL;
using FHELPERS;
using Xunit;

public class GridTests
{
    /// <summary>
    /// The default of 999 is an unlikely step, so a test can tell the fallback from a step that was
    /// really found.
    /// </summary>
    static double Deduce(string objects, double default_step = 999)
    {
        using (var board = Board.Parse("{objects:[" + objects + "]}"))
            return new GridDeducer(board.Engine, mm.to_native(0.01), default_step, inch.to_native(100)).Deduce();
    }

    static string Pad(double x, double y) => "{type:'pad',at:[" + x.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + y.ToString(System.Globalization.CultureInfo.InvariantCulture) + "]},";

    [Fact]
    public void PadsHolesAndFootprintsOnA254Grid()
    {
        // A footprint of two columns, 7.62 apart, with four pads each at a 2.54 pitch.
        string dip = "{type:'footprint',name:'U1',at:[10.16,10.16],pads:[" + string.Concat(Enumerable.Range(0, 4).Select(i => Pad(0, 2.54 * i) + Pad(7.62, 2.54 * i))) + "]},";
        double step = Deduce(dip + "{type:'hole',at:[2.54,2.54],diameter:3.2}");
        Assert.Equal(2.54, native.to_mm(step), 6);
        // Pads at half that pitch give half the step.
        Assert.Equal(1.27, native.to_mm(Deduce(dip + Pad(11.43, 10.16))), 6);
    }

    [Fact]
    public void DefaultStepWhenNoDifferenceIsLeft()
    {
        // Coincident pads, a single pad and an empty board leave no non-zero spacing, so each
        // gives the default.
        Assert.Equal(999, Deduce(Pad(5, 5) + Pad(5, 5) + Pad(5, 5)));
        Assert.Equal(999, Deduce(Pad(5, 5)));
        Assert.Equal(999, Deduce(""));
    }

    [Fact]
    public void ThousandPadsDoNotOverflowTheStack()
    {
        // 1000 pads laid out 40 per row over 25 rows, all at 2.54 spacing.
        string pads = string.Concat(Enumerable.Range(0, 1000).Select(i => Pad(2.54 * (i % 40), 2.54 * (i / 40))));
        Assert.Equal(2.54, native.to_mm(Deduce(pads)), 6);
    }
}
