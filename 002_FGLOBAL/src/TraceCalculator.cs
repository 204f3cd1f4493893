using System;
using Microsoft.FSharp.Core;

namespace FGLOBAL
{
	/// <summary>Executable code to calc trace amperage</summary>
	[CompilationMapping(SourceConstructFlags.Module)]
	public static class TraceCalculator
	{
		/// <summary>use GetAmperage (width - native units, oz = 0.0035 in, internal layer = 1)</summary>
		public static double GetAmperage(double width_native, double thickness_oz, int is_internal)
		{
			// The temperature rise is fixed at 10 and cannot be passed in.
			var delta_t = 10;
			var thickness = thickness_oz * 0.0035;
			var area = (thickness * width_native / 1000) / (2.54 * 2.54 / 1000000);
			Func<double, double, int, double> currentFor = (section, rise, internal_layer) =>
				Math.Pow(section, 0.725) * (internal_layer == 0 ? 0.048 : 0.024) * Math.Pow(rise, 0.44);

			return currentFor(area, delta_t, is_internal) * 0.96;
		}
	}
}
