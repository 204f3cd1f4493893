using System;

namespace FGLOBAL
{
	/// <summary>Plane geometry on (x, y) tuples.</summary>
	public static class GEOMCALC
	{
		public static double GetDistanceBetweenPoints(Tuple<double, double> p1, Tuple<double, double> p2)
		{
			return FPOINTD.Distance(p1.Item1, p1.Item2, p2.Item1, p2.Item2);
		}

		/// <summary>The angle ABC at point B in degrees, 0..180; 180 means A, B and C lie on one straight line with B between.</summary>
		public static double GetTriangleAngleAtPoint2(Tuple<double, double> A, Tuple<double, double> B, Tuple<double, double> C)
		{
			double ax = A.Item1 - B.Item1, ay = A.Item2 - B.Item2;
			double cx = C.Item1 - B.Item1, cy = C.Item2 - B.Item2;
			return Math.Abs(Math.Atan2(ax * cy - ay * cx, ax * cx + ay * cy)) * 180.0 / Math.PI;
		}

		/// <summary>The projection of P on the straight line through A and B.</summary>
		public static Tuple<double, double> GetPointOnStraightNearestToPoint(Tuple<double, double> P, Tuple<double, double> A, Tuple<double, double> B)
		{
			double dx = B.Item1 - A.Item1, dy = B.Item2 - A.Item2;
			double t = ((P.Item1 - A.Item1) * dx + (P.Item2 - A.Item2) * dy) / (dx * dx + dy * dy);
			return new Tuple<double, double>(A.Item1 + t * dx, A.Item2 + t * dy);
		}

		/// <summary>Distance from P to the segment A-B.</summary>
		public static double GetDistanceToSegment(Tuple<double, double> P, Tuple<double, double> A, Tuple<double, double> B)
		{
			double dx = B.Item1 - A.Item1, dy = B.Item2 - A.Item2;
			double len2 = dx * dx + dy * dy;
			double t = len2 > 0 ? Math.Max(0, Math.Min(1, ((P.Item1 - A.Item1) * dx + (P.Item2 - A.Item2) * dy) / len2)) : 0;
			return FPOINTD.Distance(P.Item1, P.Item2, A.Item1 + t * dx, A.Item2 + t * dy);
		}

		/// <summary>True when both ends of segment B lie within tol of segment A, so A covers B.</summary>
		public static bool IsLineBHiddenUnderLineA(Tuple<double, double> a1, Tuple<double, double> a2, Tuple<double, double> b1, Tuple<double, double> b2, double tol)
		{
			return GetDistanceToSegment(b1, a1, a2) <= tol && GetDistanceToSegment(b2, a1, a2) <= tol;
		}
	}
}
