// Stand-in for the native CAD program: the layout improvement job on a board read from a JSON file
// (Board.cs, Board.Layout.cs).
using System;

internal static partial class Host
{
    /// <summary>improve board.json: removes hanging traces and fixes acute angles; prints each change.</summary>
    static int Cmd_improve(string[] args)
    {
        using (var board = Board.Load(args[0]))
        {
            var report = board.Improve();
            foreach (var line in report)
                Console.WriteLine(line);
            if (report.Count == 0)
                Console.WriteLine("no changes");
        }
        return 0;
    }
}
