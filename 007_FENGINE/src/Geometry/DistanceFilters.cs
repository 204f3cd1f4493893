/*
 * Wraps, as a two-argument F# function, a test of whether a point lies beyond a distance limit
 * from a rectangle's center.
 */
using System;
using FGLOBAL;
using static Microsoft.FSharp.Core.OptimizedClosures;

namespace Geometry {
    internal static class DistanceFilters {
        [Serializable]
        internal sealed class FarPointFilter : FSharpFunc<bool, Tuple<double, double>, bool> {
            public FRECTD rectThis;
            public double maxdist;

            internal FarPointFilter(FRECTD rectThis, double maxdist) {
                this.rectThis = rectThis;
                this.maxdist = maxdist;
            }

            /// <summary>
            /// Returns far_out only when the distance strictly exceeds maxdist; a point at or
            /// within it gives false, so a chained flag stays true only while every point is
            /// beyond.
            /// </summary>
            public override bool Invoke(bool far_out, Tuple<double, double> point) {
                if (GEOMCALC.GetDistanceBetweenPoints(this.rectThis.center, point) > this.maxdist) {
                    return far_out;
                }
                return false;
            }
        }
    }
}
