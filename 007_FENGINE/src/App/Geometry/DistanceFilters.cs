/*
 * Builds a two-argument F# function value that tests whether a point lies farther than a maximum
 * distance from a rectangle's center, passing a boolean through so that repeated calls can combine
 * their results.
 */
using System;
using FGLOBAL;
using Microsoft.FSharp.Core;

namespace App.Geometry
{
	internal static class DistanceFilters
	{
		[Serializable]
		internal class OutsideRadiusFilter : OptimizedClosures.FSharpFunc<bool, Tuple<double, double>, bool>
		{
			public FRECTD rectThis;
			public double maxdist;
			internal OutsideRadiusFilter(FRECTD rectThis, double maxdist)
			{
				this.rectThis = rectThis;
				this.maxdist = maxdist;
			}
			public override bool Invoke(bool far_out, Tuple<double, double> point)
			{
				// The comparison is strict, so a point exactly at maxdist counts as inside. For
				// example, with maxdist 5 and a distance of 5 the call returns false.
				if (FGLOBAL.GEOMCALC.GetDistanceBetweenPoints(rectThis.center, point) > maxdist)
				{
					// A true result carries forward only if far_out was already true, so a single
					// near point turns every later result false.
					return far_out;
				}
				return false;
			}
		}
	}
}
