// Stand-in for the native CAD program: the engine jobs on a board read from a JSON file (Board.cs).
using System;
using System.Linq;
using FENGINE;
using FGLOBAL;

internal static partial class Host
{
    /// <summary>netlist board.json: gives every via the most used net of the pads it touches and prints it.</summary>
    static int Cmd_netlist(string[] args)
    {
        if (args.Length != 1) { Console.Error.WriteLine("usage: Host netlist <board.json>"); return 2; }
        using (var board = Board.Load(args[0]))
        {
            new CFImportNetlistManager(board.Handle, board.Engine).SetNetForVias();
            foreach (var via in board.Items.Where(i => i.Type == "via" && !i.Deleted))
                Console.WriteLine("via " + via.Name + " at " + Board.Fmt(via.At) + ": " + (via.Net == null ? "(no net)" : board.NetName(via.Net)));
        }
        return 0;
    }

    /// <summary>
    /// footprint board.json: prints each footprint's polar type, as TYPE (size, on top, smd), and
    /// rotation in degrees as the engine guesses them.
    /// </summary>
    static int Cmd_footprint(string[] args)
    {
        if (args.Length != 1) { Console.Error.WriteLine("usage: Host footprint <board.json>"); return 2; }
        using (var board = Board.Load(args[0]))
        {
            foreach (CFEngineFootprintPCB fp in board.Engine.GetObjects(EngineObjectType.EngineObjectType_Box))
            {
                var guess = fp.GuessPolarFootprintTypeAndOrientation;
                Console.WriteLine(fp.GetName + ": " + guess.Item1 + ", rotation " + (guess.Item2 == null ? "none" : guess.Item2.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            }
        }
        return 0;
    }
}
