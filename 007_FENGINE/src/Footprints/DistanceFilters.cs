/*
 * Supplies a two-argument F# closure that keeps a boolean flag only for points farther than a
 * limit from a rectangle's centre.
 */
using FGLOBAL;
using Microsoft.FSharp.Core;
using System;

namespace Footprints;

internal static class DistanceFilters
{
    [Serializable]
    internal sealed class FarPointFilter : OptimizedClosures.FSharpFunc<bool, Tuple<double, double>, bool>
    {
        public FRECTD rectThis;
        public double maxdist;

        internal FarPointFilter(FRECTD rectThis, double maxdist)
        {
            this.rectThis = rectThis;
            this.maxdist = maxdist;
        }

        /// <summary>
        /// Returns far_out only when the distance exceeds maxdist strictly, otherwise false. For
        /// example, with maxdist 4 a distance of 5 gives far_out and a distance of 4 gives false.
        /// Passing the flag through calls over many points therefore yields true only if it started
        /// true and every point lay beyond maxdist.
        /// </summary>
        public override bool Invoke(bool far_out, Tuple<double, double> point)
        {
            if (GEOMCALC.GetDistanceBetweenPoints(rectThis.center, point) > maxdist)
            {
                return far_out;
            }
            return false;
        }
    }
}
