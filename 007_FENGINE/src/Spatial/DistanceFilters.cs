/*
 * Supplies a two-argument F# closure that tests whether a point lies beyond a maximum distance
 * from a rectangle's center, carrying a boolean result through repeated calls.
 */
using System;
using System.Diagnostics;
using OptimizedClosures = Microsoft.FSharp.Core.OptimizedClosures;
using FGLOBAL;



namespace Spatial {
  static class DistanceFilters {

    [Serializable]
    internal sealed class MaxDistanceFilter : OptimizedClosures.FSharpFunc<bool, Tuple<double, double>, bool> {
      public FRECTD rectThis; public double maxdist;
      [DebuggerNonUserCode]
      internal MaxDistanceFilter(FRECTD rectThis, double maxdist) {
        this.rectThis = rectThis; this.maxdist = maxdist;
      }
      public override bool Invoke(bool far_out, Tuple<double, double> point) {
        // Strict comparison, so a point exactly maxdist away yields false; once any call returns
        // false, chained results stay false.
        if (FGLOBAL.GEOMCALC.GetDistanceBetweenPoints(rectThis.center, point) > maxdist) {
          return far_out;
        } else {
          return false;
        }
      }
    }
  }
}
