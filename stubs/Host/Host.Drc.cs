// Stand-in for the native CAD program: its design rule check, run on a board read from a JSON file
// (Board.cs) through the engine's CFDesignRuleCheck.
using System;
using System.Globalization;
using System.Linq;
using FENGINE;
using FGLOBAL;

internal static partial class Host
{
    /// <summary>
    /// drc board.json [min_hole_impossible_lt_mm min_hole_for_free_gt_mm [min_silk_line_width_mm]]:
    /// runs every check in turn and prints each error reported (check id, check, objects, message),
    /// the hole arrays and hidden board lines, then deletes the objects far out of the outline and
    /// prints them. Defaults: 0.2 mm, 0.3 mm, silk width 0.
    /// </summary>
    static int Cmd_drc(string[] args)
    {
        double lt = args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 0.2;
        double gt = args.Length > 2 ? double.Parse(args[2], CultureInfo.InvariantCulture) : 0.3;
        double silkWidth = args.Length > 3 ? double.Parse(args[3], CultureInfo.InvariantCulture) : 0;
        using (var board = Board.Load(args[0]))
        {
            string[] names = { "", "object far out of the board outline", "footprint outline on the attribute layer", "", "",
                "duplicate footprint names", "footprint orientation", "footprint outlines overlap", "text on copper", "thick silk over pad" };
            int errors = 0;
            var drc = board.NewDesignRuleCheck((p, log, header, id, obj1, obj2) =>
            {
                errors++;
                board.AddError(p, log, header, id, obj1, obj2);
                Console.WriteLine("error " + id + " (" + names[id] + "): " + board.Describe(board.Find(obj1))
                    + (obj2 != obj1 ? ", " + board.Describe(board.Find(obj2)) : "") + ": " + header);
            });
            Func<CFEngineObject[], string> list = objs => string.Join(", ", objs.Select(o => board.Describe(board.Find(o.nthis))));

            drc.CheckObjectFarOutOfOutline(1);
            drc.CheckSilkBoxOnAttrLayer(2);
            var npth = drc.CheckNPTHHoleDiameters_DRC(board.NpthHoles, lt, gt);
            var pth = drc.CheckPTHHoleDiameters_DRC(board.PthHoles, lt, gt);
            foreach (var holes in new[] { Tuple.Create("3 (NPTH", npth), Tuple.Create("4 (PTH", pth) })
            {
                if (holes.Item2.Item1.Length > 0)
                    Console.WriteLine("holes " + holes.Item1 + " under " + Mm(lt) + " mm, cannot be made): " + list(holes.Item2.Item1));
                if (holes.Item2.Item2.Length > 0)
                    Console.WriteLine("holes " + holes.Item1 + " under " + Mm(gt) + " mm, not free): " + list(holes.Item2.Item2));
            }
            drc.CheckFootprintNamesForDupes_DRC(5);
            drc.CheckFootprintsOrientation_DRC(6);
            drc.SetMinSilkLineWidth(mm.to_native(silkWidth));
            drc.PrepareForOverlapChecks(board.SilkObjects, board.CopperObjects);
            drc.CheckFootprintsOutlinesOverlap_DRC(7);
            drc.CheckCopperTextOveralp(8);
            drc.CheckSilkOverlapPads_DRC(9);
            var hidden = drc.GetHiddenLinesOnBoardLayer(board.Engine.GetObjects(EngineObjectType.EngineObjectType_BoardLayerOutline));
            if (hidden.Length > 0)
                Console.WriteLine("hidden lines 10 (board layer lines under another line): " + list(hidden));

            int logged = board.Log.Count;
            if (drc.AreThereBoardLayerObjectsFarOutOfOutline())
                drc.DeleteBoardLayerObjectsFarOutOfOutline();
            foreach (var line in board.Log.Skip(logged))
                Console.WriteLine(line);

            int found = errors + npth.Item1.Length + npth.Item2.Length + pth.Item1.Length + pth.Item2.Length + hidden.Length;
            Console.WriteLine(found == 0 ? "no design rule errors" : found + " design rule errors");
        }
        return 0;
    }

    static string Mm(double v) => v.ToString("0.###", CultureInfo.InvariantCulture);
}
