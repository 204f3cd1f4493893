/*
 * Loads sample boards or boards built from inline JSON and checks two engine routines: giving vias
 * nets from the pads they touch, and guessing a footprint's polar type and rotation from its pads
 * and silk. Sample finds the Host's sample boards from the folder this source file is compiled
 * from, so the tests do not depend on the working directory. Guess reaches the footprint's engine
 * for the type and an optional rotation in degrees, and Pads and Pad build the JSON pad lists for
 * the inline boards.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using FENGINE;
using FGLOBAL;
using Xunit;

public class EngineTests
{
    /// <summary>The Host's sample boards, found from this source file's folder.</summary>
    static string Sample(string name, [CallerFilePath] string source = "") => Path.Combine(Path.GetDirectoryName(source), "..", "stubs", "Host", "samples", name);

    /// <summary>
    /// The result pairs the guessed type with an F# option holding the rotation; on the C# side an
    /// empty option shows up as null, which the U9 check relies on.
    /// </summary>
    static Tuple<FootprintType, Microsoft.FSharp.Core.FSharpOption<double>> Guess(Board board, string name)
    {
        // The cast throws if the footprint's engine is not a CFEngineFootprintPCB, so Find must
        // return a footprint object with that engine.
        return ((CFEngineFootprintPCB)board.Find(name, "footprint").Engine).GuessPolarFootprintTypeAndOrientation;
    }

    static string Pads(params string[] pads) => "[" + string.Join(",", pads) + "]";

    /// <summary>
    /// Every pad gets a 0.8 hole, so the inline footprints are made only of drilled pads; Pad("B",
    /// 2.54, 0) gives a pad named B at (2.54, 0).
    /// </summary>
    static string Pad(string name, double x, double y) => "{\"name\":\"" + name + "\",\"at\":[" + x + "," + y + "],\"hole\":0.8}";

    [Fact]
    public void NetlistGivesEachViaTheMostUsedNetOfThePadsItTouches()
    {
        using (var board = Board.Load(Sample("netlist.json")))
        {
            // The manager works on the same handle and engine the board was loaded with, so the
            // asserts that follow read the nets it just set.
            new CFImportNetlistManager(board.Handle, board.Engine).SetNetForVias();
            Assert.Equal("GND", board.NetName(board.Find("V1", "via").Net));
            Assert.Equal("VCC", board.NetName(board.Find("V2", "via").Net));
            // V3 touches two GND pads and one VCC pad.
            Assert.Equal("GND", board.NetName(board.Find("V3", "via").Net));
            // The via's own pads take its net.
            Assert.All(board.Find("V3", "via").Children.Where(c => c.Type == "pad"), p => Assert.Equal("GND", board.NetName(p.Net)));
        }
        // A via touching no pad keeps its net; pads without a net do not count.
        using (var board = Board.Parse("{\"objects\":[{\"type\":\"via\",\"name\":\"V\",\"at\":[0,0],\"net\":\"A\"},{\"type\":\"pad\",\"at\":[0.5,0]},{\"type\":\"via\",\"name\":\"W\",\"at\":[9,9]}]}"))
        {
            // On this board V sits 0.5 from a pad that has no net, and W sits far from any pad.
            new CFImportNetlistManager(board.Handle, board.Engine).SetNetForVias();
            Assert.Equal("A", board.NetName(board.Find("V", "via").Net));
            Assert.Null(board.Find("W", "via").Net);
        }
    }

    [Fact]
    public void FootprintTypeAndRotationFromPadNames()
    {
        using (var board = Board.Load(Sample("footprints.json")))
        {
            var dip = Guess(board, "U1");
            Assert.Equal(FootprintType.NewDIP(2, true, true), dip.Item1);
            Assert.Equal(90.0, dip.Item2.Value);
            var diode = Guess(board, "D1");
            Assert.Equal(FootprintType.NewDIODE(762, true, true), diode.Item1);
            Assert.Equal(180.0, diode.Item2.Value);
            var cap = Guess(board, "C1");
            Assert.Equal(FootprintType.NewECAP(254, true, true), cap.Item1);
            Assert.Equal(90.0, cap.Item2.Value);
        }
        string json = "{\"objects\":["
            // Equal row and column counts: an IC, rotated by where pad 1 sits (bottom side here).
            + "{\"type\":\"footprint\",\"name\":\"U2\",\"side\":\"bottom\",\"pads\":" + Pads(Pad("1", 0, 0), Pad("2", 5, 0), Pad("3", 5, 5), Pad("4", 0, 5)) + "},"
            // "E" makes a transistor; with both "A" and "E" the diode wins.
            + "{\"type\":\"footprint\",\"name\":\"Q1\",\"pads\":" + Pads(Pad("E", 0, 0), Pad("B", 2.54, 0), Pad("C", 5.08, 0)) + "},"
            + "{\"type\":\"footprint\",\"name\":\"X1\",\"pads\":" + Pads(Pad("E", 0, 0), Pad("A", 2.54, 0)) + "},"
            // No polar pad name: the designator prefix decides, a C needs a silk circle and two lines.
            + "{\"type\":\"footprint\",\"name\":\"C5\",\"pads\":" + Pads(Pad("1", 0, 0), Pad("2", 2.54, 0)) + ",\"objects\":[{\"type\":\"circle\",\"at\":[1.27,0],\"diameter\":5},{\"type\":\"trace\",\"from\":[0,2],\"to\":[1,2]},{\"type\":\"trace\",\"from\":[0,3],\"to\":[1,3]}]},"
            + "{\"type\":\"footprint\",\"name\":\"C6\",\"pads\":" + Pads(Pad("1", 0, 0), Pad("2", 2.54, 0)) + "},"
            + "{\"type\":\"footprint\",\"name\":\"D7\",\"pads\":" + Pads(Pad("1", 0, 0), Pad("2", 2.54, 0)) + "},"
            + "{\"type\":\"footprint\",\"name\":\"LED3\",\"pads\":" + Pads(Pad("1", 0, 0), Pad("2", 2.54, 0)) + "},"
            // Pads not symmetric about their middle: no type, no rotation.
            + "{\"type\":\"footprint\",\"name\":\"U9\",\"pads\":" + Pads(Pad("1", 0, 0), Pad("2", 1, 0), Pad("3", 5, 0)) + "}"
            + "]}";
        using (var board = Board.Parse(json))
        {
            // A square of four pads on the bottom side comes out rotated 180 degrees.
            var ic = Guess(board, "U2");
            Assert.Equal(FootprintType.NewIC(2, false, true), ic.Item1);
            Assert.Equal(180.0, ic.Item2.Value);
            Assert.Equal(FootprintType.NewTRANSISTOR(254, true, true), Guess(board, "Q1").Item1);
            Assert.Equal(180.0, Guess(board, "Q1").Item2.Value);
            Assert.Equal(FootprintType.NewDIODE(254, true, true), Guess(board, "X1").Item1);
            var c5 = Guess(board, "C5");
            Assert.Equal(FootprintType.NewECAP(254, true, true), c5.Item1);
            Assert.Equal(180.0, c5.Item2.Value);
            // C6 has the same pads as C5 but no silk circle or lines, so its C prefix alone gives
            // no type.
            Assert.Equal(FootprintType.NONE, Guess(board, "C6").Item1);
            // Unlike a C, a D or LED prefix gives a diode without any silk.
            Assert.Equal(FootprintType.NewDIODE(254, true, true), Guess(board, "D7").Item1);
            Assert.Equal(FootprintType.NewDIODE(254, true, true), Guess(board, "LED3").Item1);
            Assert.Equal(FootprintType.NONE, Guess(board, "U9").Item1);
            // With no type there is no rotation either: the option is empty, read here as null.
            Assert.Null(Guess(board, "U9").Item2);
        }
    }
}
