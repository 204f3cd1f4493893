using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using FENGINE;
using FGLOBAL;
using Xunit;

/// <summary>The design rule check (CFDesignRuleCheck) on boards built by the host stand-in.</summary>
public class DrcTests
{
    /// <summary>
    /// CallerFilePath gives this source file's path at build time, so the samples are found in the
    /// source tree beside tests rather than in the output folder.
    /// </summary>
    static string Sample(string name, [CallerFilePath] string source = "") => Path.Combine(Path.GetDirectoryName(source), "..", "stubs", "Host", "samples", name);

    /// <summary>
    /// Names are sorted before joining, so the result does not depend on the order in which a check
    /// returns its objects.
    /// </summary>
    static string Names(Board board, CFEngineObject[] objs) => string.Join(",", objs.Select(o => board.Find(o.nthis).Name).OrderBy(n => n));

    /// <summary>The errors reported with check id, as "id:name1/name2" (one name when both objects are the same).</summary>
    static string[] Errors(Board board) => board.Errors.Select(e => e.Item2 + ":" + board.Find(e.Item3).Name.Trim()
        + (e.Item4 != e.Item3 ? "/" + board.Find(e.Item4).Name.Trim() : "")).ToArray();

    /// <summary>
    /// Builds a footprint with two pads 5.08 mm apart, each with a 0.8 mm hole, and a box between
    /// them on boxLayer, running from (1.2,-1) to (3.88,1) relative to the footprint.
    /// </summary>
    static string Footprint(string name, double x, double y, string boxLayer = "TopSilk") =>
        "{\"type\":\"footprint\",\"name\":\"" + name + "\",\"at\":[" + x + "," + y + "],\"pads\":[{\"name\":\"1\",\"at\":[0,0],\"hole\":0.8},{\"name\":\"2\",\"at\":[5.08,0],\"hole\":0.8}],"
        + "\"objects\":[{\"type\":\"box\",\"layer\":\"" + boxLayer + "\",\"from\":[1.2,-1],\"to\":[3.88,1]}]}";

    static Board Parse(params string[] objects) => Board.Parse("{\"outline\":[[0,0],[60,0],[60,40],[0,40]],\"objects\":[" + string.Join(",", objects) + "]}");

    [Fact]
    public void EveryCheckOnTheSampleBoards()
    {
        using (var board = Board.Load(Sample("drc_bad.json")))
        {
            // The number passed to each check comes back as the error's Item2, which Errors places
            // in front of the names.
            var drc = board.NewDesignRuleCheck(board.AddError);
            drc.CheckObjectFarOutOfOutline(1);
            drc.CheckSilkBoxOnAttrLayer(2);
            // Hole checks return two lists. Item1 holds the holes too small to make; Item2 holds
            // those above that limit but still under the free one, as HoleLimitsWidenedByDelta
            // shows.
            var npth = drc.CheckNPTHHoleDiameters_DRC(board.NpthHoles, 0.2, 0.3);
            var pth = drc.CheckPTHHoleDiameters_DRC(board.PthHoles, 0.2, 0.3);
            drc.CheckFootprintNamesForDupes_DRC(5);
            drc.CheckFootprintsOrientation_DRC(6);
            drc.PrepareForOverlapChecks(board.SilkObjects, board.CopperObjects);
            drc.CheckFootprintsOutlinesOverlap_DRC(7);
            drc.CheckCopperTextOveralp(8);
            drc.CheckSilkOverlapPads_DRC(9);
            var hidden = drc.GetHiddenLinesOnBoardLayer(board.Engine.GetObjects(EngineObjectType.EngineObjectType_BoardLayerOutline));

            // The bad sample gives one error per check, in the order the checks ran; footprints r1
            // and R1 pair as duplicates despite their case.
            Assert.Equal(new[] { "1:stray", "2:U2", "5:r1/R1", "6:D3", "7:J1/J2", "8:TXT/T1", "9:silk-bar/K" }, Errors(board));
            Assert.StartsWith("It seems the object is far far out", board.Errors[0].Item1);
            Assert.Equal("M1", Names(board, npth.Item1));
            Assert.Empty(npth.Item2);
            Assert.Empty(pth.Item1);
            Assert.Equal("V1", Names(board, pth.Item2));
            Assert.Equal("edge-copy", Names(board, hidden));
            // Text processing is switched on only while the copper text check runs.
            Assert.False(board.ProcessTexts);

            Assert.True(drc.AreThereBoardLayerObjectsFarOutOfOutline());
            // Deleting only marks the stray object as Deleted, after which the question answers
            // false.
            drc.DeleteBoardLayerObjectsFarOutOfOutline();
            Assert.True(board.Items.Single(i => i.Name == "stray").Deleted);
            Assert.False(drc.AreThereBoardLayerObjectsFarOutOfOutline());
        }
        // The clean sample passes every check run on it; the NPTH hole check is not run here.
        using (var board = Board.Load(Sample("drc_clean.json")))
        {
            var drc = board.NewDesignRuleCheck(board.AddError);
            drc.CheckObjectFarOutOfOutline(1);
            drc.CheckSilkBoxOnAttrLayer(2);
            drc.CheckFootprintNamesForDupes_DRC(5);
            drc.CheckFootprintsOrientation_DRC(6);
            drc.PrepareForOverlapChecks(board.SilkObjects, board.CopperObjects);
            drc.CheckFootprintsOutlinesOverlap_DRC(7);
            drc.CheckCopperTextOveralp(8);
            drc.CheckSilkOverlapPads_DRC(9);
            Assert.Empty(board.Errors);
            Assert.Empty(drc.GetHiddenLinesOnBoardLayer(board.Engine.GetObjects(EngineObjectType.EngineObjectType_BoardLayerOutline)));
            var pth = drc.CheckPTHHoleDiameters_DRC(board.PthHoles, 0.2, 0.3);
            Assert.Empty(pth.Item1.Concat(pth.Item2));
        }
    }

    [Fact]
    public void FarOutMeansBeyondTwiceTheBoardOrTenInches()
    {
        string Line(string name, double x, double y) => "{\"type\":\"trace\",\"name\":\"" + name + "\",\"layer\":\"Board\",\"from\":[" + x + "," + y + "],\"to\":[" + (x + 10) + "," + y + "],\"width\":0.1}";
        // A 60 x 40 mm board: far means over 10 inches (254 mm) from the board's corners.
        using (var board = Parse(Line("near", 150, 20), Line("far", 400, 20)))
        {
            var drc = board.NewDesignRuleCheck(board.AddError);
            // near ends about 92 mm from the nearest corner and far starts about 341 mm from it,
            // over the 254 mm limit that a 60 x 40 board falls back to.
            Assert.Equal("far", string.Join(",", drc.GetObjectFarOutOfOutline().Select(o => board.Find(o.nthis).Name)));
        }
        // A 200 mm wide board: the limit grows to twice its size (400 mm), so the same gap is near.
        using (var board = Board.Parse("{\"outline\":[[0,0],[200,0],[200,100],[0,100]],\"objects\":[" + Line("gap", 540, 50) + "]}"))
        {
            var drc = board.NewDesignRuleCheck(board.AddError);
            // gap starts about 344 mm from the nearest corner, under twice the 200 mm width, so
            // neither the question nor the check reports it.
            Assert.False(drc.AreThereBoardLayerObjectsFarOutOfOutline());
            drc.CheckObjectFarOutOfOutline(1);
            Assert.Empty(board.Errors);
        }
    }

    [Fact]
    public void HoleLimitsWidenedByDelta()
    {
        // Limits 0.2 and 0.3 mm with DELTA 0.01 mm: under 0.19 cannot be made, under 0.31 is not free.
        double[] diameters = { 0.185, 0.195, 0.305, 0.32 };
        // Circles C0 to C3 serve as the unplated holes and vias V0 to V3 as the plated ones, each
        // set taking the four diameters in order.
        string circles = string.Join(",", diameters.Select((d, i) => "{\"type\":\"circle\",\"name\":\"C" + i + "\",\"layer\":\"Board\",\"at\":[" + (10 + 5 * i) + ",20],\"diameter\":" + d + "}"));
        string vias = string.Join(",", diameters.Select((d, i) => "{\"type\":\"via\",\"name\":\"V" + i + "\",\"at\":[" + (10 + 5 * i) + ",30],\"diameter\":0.8,\"hole\":" + d + "}"));
        using (var board = Parse(circles, vias))
        {
            var drc = board.NewDesignRuleCheck(board.AddError);
            var npth = drc.CheckNPTHHoleDiameters_DRC(board.NpthHoles, 0.2, 0.3);
            // 0.185 is under 0.2 - 0.01 = 0.19, so C0 cannot be made; 0.195 and 0.305 fall under
            // 0.3 + 0.01 = 0.31; 0.32 appears in neither list.
            Assert.Equal("C0", Names(board, npth.Item1));
            Assert.Equal("C1,C2", Names(board, npth.Item2));
            var pth = drc.CheckPTHHoleDiameters_DRC(board.PthHoles, 0.2, 0.3);
            Assert.Equal("V0", Names(board, pth.Item1));
            Assert.Equal("V1,V2", Names(board, pth.Item2));
        }
    }

    [Fact]
    public void DuplicateNamesIgnoreCaseAndSurroundingBlanks()
    {
        // Q1, q1 with a leading blank and Q1 with a trailing blank match once trimmed and
        // uppercased; Q 1 and the two empty names match nothing.
        using (var board = Parse(Footprint("Q1", 5, 5), Footprint(" q1", 5, 15), Footprint("Q1 ", 5, 25), Footprint("Q 1", 20, 5),
            Footprint("", 20, 15), Footprint("", 20, 25)))
        {
            board.NewDesignRuleCheck(board.AddError).CheckFootprintNamesForDupes_DRC(5);
            // Three copies give two pairs; the inner blank makes "Q 1" another name; empty names never pair.
            var pairs = board.Errors.Select(e => new[] { board.Find(e.Item3).Name, board.Find(e.Item4).Name }.OrderBy(n => n).ToArray()).ToList();
            Assert.Equal(2, pairs.Count);
            Assert.All(pairs, p => Assert.All(p, n => Assert.Equal("Q1", n.Trim().ToUpper())));
            // The two pairs share one footprint, so together they name three different objects.
            Assert.Equal(3, pairs.SelectMany(p => p).Distinct().Count());
        }
    }

    [Fact]
    public void OverlapMeansTouchingNotJustNear()
    {
        // With box offsets from y -1 to 1, A1's box spans 4 to 6 and A2's spans 5.9 to 7.9,
        // crossing by 0.1 mm; B2's box starts at 6.5, 0.5 mm above the top of B1's.
        using (var board = Parse(
            // Outlines of A1/A2 cross; B1/B2 are 0.5 mm apart.
            Footprint("A1", 5, 5), Footprint("A2", 5, 6.9), Footprint("B1", 30, 5), Footprint("B2", 30, 7.5),
            "{\"type\":\"trace\",\"name\":\"T1\",\"layer\":\"Top\",\"from\":[5,20],\"to\":[25,20],\"width\":0.25}",
            "{\"type\":\"text\",\"name\":\"ON\",\"layer\":\"Top\",\"at\":[10,20.5],\"size\":[4,1.5]}",
            "{\"type\":\"text\",\"name\":\"OFF\",\"layer\":\"Top\",\"at\":[20,22],\"size\":[4,1.5]}",
            // Silk across pad 1 of B1 (wide) and pad 2 of B1 (thin), and a wide one 0.2 mm short of a pad of A1.
            "{\"type\":\"trace\",\"name\":\"WIDE\",\"layer\":\"TopSilk\",\"from\":[30,3],\"to\":[30,4.5],\"width\":0.3}",
            "{\"type\":\"trace\",\"name\":\"THIN\",\"layer\":\"TopSilk\",\"from\":[35.08,3],\"to\":[35.08,4.5],\"width\":0.1}",
            "{\"type\":\"trace\",\"name\":\"SHORT\",\"layer\":\"TopSilk\",\"from\":[5,2],\"to\":[5,3.85],\"width\":0.3}"))
        {
            var drc = board.NewDesignRuleCheck(board.AddError);
            // The minimum is given in native units. THIN, 0.1 mm wide, crosses pad 2 of B1 yet is
            // not reported, while WIDE, 0.3 mm wide, is.
            drc.SetMinSilkLineWidth(mm.to_native(0.2));
            drc.PrepareForOverlapChecks(board.SilkObjects, board.CopperObjects);
            drc.CheckFootprintsOutlinesOverlap_DRC(7);
            drc.CheckCopperTextOveralp(8);
            drc.CheckSilkOverlapPads_DRC(9);
            // The footprint pair may come in either order, so A2/A1 is turned into A1/A2 before
            // comparing.
            Assert.Equal(new[] { "7:A1/A2", "8:ON/T1", "9:WIDE/1" }, Errors(board).Select(e => e.Replace("A2/A1", "A1/A2")).ToArray());
        }
    }

    [Fact]
    public void HiddenLinesLieFullyUnderAnother()
    {
        string Line(string name, double x1, double y1, double x2, double y2) => "{\"type\":\"trace\",\"name\":\"" + name + "\",\"layer\":\"Board\",\"from\":[" + x1 + "," + y1 + "],\"to\":[" + x2 + "," + y2 + "],\"width\":0.1}";
        using (var board = Parse(
            Line("under", 10, 0, 20, 0),          // under the top edge and under "long"
            Line("long", 5, 0, 25, 0),
            Line("beside", 10, 1, 20, 1),         // parallel, 1 mm off: visible
            Line("past", 50, 0, 70, 0),           // runs past the corner: visible
            Line("dot", 30, 20, 30, 20)))         // zero length
        {
            var drc = board.NewDesignRuleCheck(board.AddError);
            var hidden = drc.GetHiddenLinesOnBoardLayer(board.Engine.GetObjects(EngineObjectType.EngineObjectType_BoardLayerOutline));
            // "under" is hidden under two lines but listed once; "long" lies under the top edge too.
            Assert.Equal(hidden.Length, hidden.Distinct().Count());
            Assert.Equal("dot,long,under", Names(board, hidden));
        }
    }
}
