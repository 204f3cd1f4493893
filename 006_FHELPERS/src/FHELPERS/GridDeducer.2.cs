/*
 * Estimates a grid step for a schematic from the endpoint coordinates of its components,
 * connectors and wires. Deduce gathers the points, GetMinCoorDifferences proposes a candidate
 * step, CountDivisibleCoorDifferences counts the coordinate gaps that are multiples of it, and
 * GetValueWithMaxDivisibleCount picks the result. The fields m_Doc, max_val and default_step must
 * be set before Deduce runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using FENGINE;
using FGLOBAL;

namespace FHELPERS // FSHARP HELPERS
{
  public class GridDeducer
  {
    internal FSharpList<double> GetMinCoorDifferences(Tuple<double, double>[] coors)
    {
        int n = coors.Length;
        // Manhattan distance for each unordered pair; with fewer than two points the sequence is
        // empty.
        var deltas =
            from i in Enumerable.Range(0, n)
            from j in Enumerable.Range(i + 1, n - i - 1)
            select Math.Abs(coors[i].Item1 - coors[j].Item1) +
                   Math.Abs(coors[i].Item2 - coors[j].Item2);
        var mindiffs_temp = deltas.ToList();
        FSharpList<double> mindiffs_flt;
        // Gaps at or below max_val/1000 are ignored, and the smallest remaining gap is doubled.
        // For example, with points (0,0), (10,0) and (0,20) and a small max_val, the distances are
        // 10, 20 and 30, so the result is [20]. If no gap qualifies, the result is [0].
        mindiffs_flt = ListModule.OfSeq(new[] { mindiffs_temp.Where(d => d > max_val / 1000)
                      .DefaultIfEmpty(0).Min() * 2 });
        return mindiffs_flt;
    }

    [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]{1, 1})]
    internal FSharpList<Tuple<double, int>> CountDivisibleCoorDifferences(Tuple<double, double>[] coors, IEnumerable<double> mindiffs)
    {
      int n = coors.Length;
      var nontrivial_mindiffs = //avoid divisions by tiny numbers
        mindiffs.Where(m => m > max_val / 1000.0);
      // Each candidate is tested separately against x (Item2 == 1) and y (Item2 == 2).
      var dims = nontrivial_mindiffs.
        SelectMany(m => new[] { Tuple.Create(m, 1), Tuple.Create(m, 2) });
      var cells =
        from dim in dims 
        from i in Enumerable.Range(0, n) 
        from j in Enumerable.Range(i+1, n-i-1)
        select new {dim, i, j};
      var divdiffs =
        from cell in cells
        let y = (cell.dim.Item2==1) //which coordinate to use?
          ? Math.Abs(coors[cell.i].Item1 - coors[cell.j].Item1)
          : Math.Abs(coors[cell.i].Item2 - coors[cell.j].Item2)
        let ythresh = cell.dim.Item1 * 0.0000001 //allow 7 digit precision
        where ((y > ythresh) && (y % cell.dim.Item1 < ythresh)) ||
              ((y > ythresh) && (cell.dim.Item1 - y % cell.dim.Item1 < ythresh))
        select Tuple.Create(cell.dim, cell.i, cell.j);
      var buckets = divdiffs.GroupBy(d => d.Item1.Item1);
      var count_map = buckets.Select(bck => Tuple.Create(bck.Key, bck.Count()));
      var mindiffs_list = ListModule.OfSeq(count_map); // converts to ocaml (F#) lists
      return mindiffs_list;
    }

    internal double GetValueWithMaxDivisibleCount(FSharpList<Tuple<double, int>> counts)
    {
      var maxcount = ListModule.Fold(                  //count divided
        FSharpFunc<Tuple<int, double>, FSharpFunc<Tuple<double, int>, Tuple<int, double>>>.FromConverter(
          a => FSharpFunc<Tuple<double, int>, Tuple<int, double>>.FromConverter(b => {
              // A strict comparison means that on equal counts the earlier candidate wins.
              if (a.Item1 < b.Item2) {
                  return new Tuple<int, double>(b.Item2, b.Item1);
              }
              else {
                  return a;
              }
          })),
        new Tuple<int, double>(                        //start values
          0,
          0.0),
        counts);
      int maxcount_val = maxcount.Item1;                //get results
      double coord_grid = maxcount.Item2;
      // no divisibles
      if (maxcount_val == 0) {
        return default_step;
      }
      return coord_grid;
    }

    internal CFEngine m_Doc; internal double min_nonzero, default_step, max_val;
    public double Deduce()
    {
        var objs1 = m_Doc.GetObjects(EngineObjectType.daSchElectricalComp);
        var objs2 = m_Doc.GetObjects(EngineObjectType.daSchElectricalConn);
        var objs3 = m_Doc.GetObjects(EngineObjectType.daSchElectricalWire);
        // Both endpoints of every object contribute a point.
        var everyone = objs1.
          Concat(objs2).
          Concat(objs3).
          SelectMany(o => new[] { o.P1, o.P2 });
        var coords_only = everyone.
          Select(p => p.coor);
        var coor_pairs = coords_only.
          Select(c => Tuple.Create(c.x, c.y));
        var coors = coor_pairs.ToArray();
        var mindiffs = GetMinCoorDifferences(coors);
        var counts = CountDivisibleCoorDifferences(coors, mindiffs);
        return GetValueWithMaxDivisibleCount(counts);
    }
  }
}
