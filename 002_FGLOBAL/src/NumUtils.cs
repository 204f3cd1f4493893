using System;

namespace FGLOBAL
{
	/// <summary>Number helpers shared by the engine and the bridge.</summary>
	public static class NumUtils
	{
		/// <summary>Coordinates (native units, 0.01 mm) closer than this are the same coordinate.</summary>
		public const double COOR_TOLERANCE = 0.01;

		/// <summary>Values closer to zero than this count as zero.</summary>
		public const double ZERO_TOLERANCE = 1e-9;

		/// <summary>The next integer; the native program checks with it that the managed parts load.</summary>
		public static int Incr(int i)
		{
			return i + 1;
		}

		public static bool IsZero(double x)
		{
			return Math.Abs(x) < ZERO_TOLERANCE;
		}

		public static bool IsCoorEqual(double a, double b)
		{
			return Math.Abs(a - b) < COOR_TOLERANCE;
		}
	}
}
