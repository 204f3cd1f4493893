// Stand-in for the native CAD program: the grid deduction job on a board read from a JSON file
// (Board.cs).
using System;
using System.Globalization;
using FGLOBAL;
using FHELPERS;

internal static partial class Host
{
    /// <summary>grid board.json: prints the grid step deduced from the pads, holes and footprint reference points.</summary>
    static int Cmd_grid(string[] args)
    {
        using (var board = Board.Load(args[0]))
        {
            // Differences up to 0.01 mm count as none; 0.05 inch when nothing divides; 100 inch caps the differences.
            double step = new GridDeducer(board.Engine, mm.to_native(0.01), inch.to_native(0.05), inch.to_native(100)).Deduce();
            Console.WriteLine("grid step: " + step.ToString("0.###", CultureInfo.InvariantCulture) + " native, "
                + native.to_mm(step).ToString("0.####", CultureInfo.InvariantCulture) + " mm");
        }
        return 0;
    }
}
