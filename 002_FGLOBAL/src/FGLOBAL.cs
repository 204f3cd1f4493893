/*
 * Supplies the geometry and unit helpers for a board model: static conversions between a neutral
 * native unit and millimetres, inches and mils (1 mm = 100 native, 1 inch = 2540 native, 1 mil =
 * 2.54 native), a point with a Euclidean distance helper, and a mutable axis-aligned rectangle.
 * The rectangle treats left and top as minimum edges and right and bottom as maximum edges, grows
 * through UnionWith and answers distance, size and corner queries. An abstract base wraps a native
 * handle and combines parameter flags. SolveError is an exception whose equality and hash depend
 * only on its unit payload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using FGLOBAL;

namespace FGLOBAL
{
	/// <summary>native unit. neutral unit to avoid converting value to mm and digits loss</summary>
	[Serializable]
	[CompilationMapping(SourceConstructFlags.ObjectType)]
	[Measure]
	public class native
	{
		public static double to_mm(double x)
		{
			// Inverse of mm.to_native: 250 native gives 2.5 mm.
			return x * 0.01;
		}

		public static double to_inch(double x)
		{
			// 2540 native make one inch, so 5080 native gives 2.0 inches.
			return 1 / 2540d * x;
		}

		public static double to_mil(double x)
		{
			// One mil is 2.54 native, so 254 native gives 100 mil, which matches 1000 mil per
			// 2540-native inch.
			return 1 / 2.54 * x;
		}
	}

	/// <summary>mm unit in mm</summary>
	[Serializable]
	[CompilationMapping(SourceConstructFlags.ObjectType)]
	[Measure]
	public class mm
	{
		public static double to_native(double x)
		{
			return x * 100;
		}
	}

	/// <summary>inch unit in inch</summary>
	[Serializable]
	[CompilationMapping(SourceConstructFlags.ObjectType)]
	[Measure]
	public class inch
	{
		public static double to_native(double x)
		{
			return x * 2540.0d;
		}
	}

	/// <summary>mil unit in mil</summary>
	[Serializable]
	[CompilationMapping(SourceConstructFlags.ObjectType)]
	[Measure]
	public class Mils
	{
		public static double to_native(double x)
		{
			return x * 2.54;
		}
	}

	/// <summary>FPOINTD</summary>
	[Serializable]
	[CompilationMapping(SourceConstructFlags.ObjectType)]
	public class FPOINTD
	{
		public double X;
		public double Y;

		/// <summary>
		/// Euclidean distance; the order of the two points does not matter because the differences
		/// are squared, e.g. (0,0) to (3,4) gives 5.
		/// </summary>
		[CompilationArgumentCounts(new int[]
		{
			2,
			2
		})]
		public static double Distance(double x1, double y1, double x2, double y2)
		{
			var dy = y1 - y2;
			var dx = x1 - x2;
			return Math.Sqrt(dx * dx + dy * dy);
		}

		public Tuple<double, double> value
		{
			get
			{
				return new Tuple<double, double>(X, Y);
			}
		}
	}

	/// <summary>FRECTD</summary>
	[Serializable]
	[CompilationMapping(SourceConstructFlags.ObjectType)]
	public class FRECTD
	{
		public double left;
		public double right;
		public double top;
		public double bottom;
		/// <summary>
		/// False means the rectangle has no edges yet, so the next UnionWith copies the other
		/// rectangle instead of merging with zeros.
		/// </summary>
		internal bool defined;

		/// <summary>An empty rectangle when defined is false: the first UnionWith takes the other rectangle's edges.</summary>
		public FRECTD(bool defined)
		{
			this.defined = defined;
		}

		/// <summary>Reads left, right, top and bottom (four doubles) from native memory.</summary>
		public FRECTD(IntPtr rect)
		{
			double[] r = new double[4];
			// The caller must supply four contiguous doubles in the order left, right, top,
			// bottom.
			System.Runtime.InteropServices.Marshal.Copy(rect, r, 0, 4);
			left = r[0];
			right = r[1];
			top = r[2];
			bottom = r[3];
			defined = true;
		}

		/// <summary>UnionWith</summary>
		/// <param name="other_rect">fglobal.FRECTD</param>
		public FRECTD UnionWith(FRECTD other_rect)
		{
			// Mutates and returns this, so calls can be chained; keeps the smaller left and top
			// and the larger right and bottom, e.g. (0,10,0,5) united with (-2,4,3,8) becomes
			// (-2,10,0,8).
			if (defined)
			{
				if (other_rect.left < left)
				{
					left = other_rect.left;
				}

				if (other_rect.right > right)
				{
					right = other_rect.right;
				}

				if (other_rect.top < top)
				{
					top = other_rect.top;
				}

				if (other_rect.bottom > bottom)
				{
					bottom = other_rect.bottom;
				}
			}
			else
			{
				left = other_rect.left;
				right = other_rect.right;
				top = other_rect.top;
				bottom = other_rect.bottom;
				defined = true;
			}

			return this;
		}

		/// <summary>GetDistanceToPoint</summary>
		/// <param name="point">(fsharp.float,fsharp.float)</param>
		public double GetDistanceToPoint(Tuple<double, double> point)
		{
			double y;
			double x;
			y = point.Item2;
			x = point.Item1;
			bool withinWidth;
			// Boundaries count as inside; if left > right or top > bottom the point is never
			// inside.
			if (x >= left)
			{
				withinWidth = x <= right;
			}
			else
			{
				withinWidth = false;
			}

			bool withinWidthBelowTop;
			if (withinWidth)
			{
				withinWidthBelowTop = y >= top;
			}
			else
			{
				withinWidthBelowTop = false;
			}

			bool inside;
			if (withinWidthBelowTop)
			{
				inside = y <= bottom;
			}
			else
			{
				inside = false;
			}

			if (inside)
			{
				return 0;
			}
			else
			{
				// For an outside point this measures to the nearest of the four corners, not the
				// nearest edge: for rectangle (0,10,0,10) and point (5,-3) the result is
				// sqrt(25+9) ≈ 5.83.
				FSharpList<double> distances = SeqModule.ToList(this.points.Select(p => FGLOBAL.FPOINTD.Distance(p.Item1, p.Item2, x, y)));
				// Folds with Math.Min seeded by the first distance; points always yields four
				// entries, so distances[0] exists.
				return ListModule.Fold(FSharpFunc<double, FSharpFunc<double, double>>.FromConverter(acc_dist => FSharpFunc<double, double>.FromConverter(dist => Math.Min(acc_dist, dist))), distances[0], distances);
			}
		}

		public double width
		{
			get
			{
				// Absolute value keeps width non-negative even if the edges are reversed.
				return Math.Abs(right - left);
			}
		}

		public double height
		{
			get
			{
				return Math.Abs(bottom - top);
			}
		}

		public Tuple<double, double, double, double> value
		{
			get
			{
				return new Tuple<double, double, double, double>(left, right, top, bottom);
			}
		}

		public Tuple<double, double> center
		{
			get
			{
				return new Tuple<double, double>((this.left + this.right) / 2.0, (this.top + this.bottom) / 2.0);
			}
		}

		public FSharpList<Tuple<double, double>> points
		{
			get
			{
				// Corners run (left,bottom), (left,top), (right,top), (right,bottom).
				return FSharpList<Tuple<double, double>>.Cons(new Tuple<double, double>(this.left, this.bottom), FSharpList<Tuple<double, double>>.Cons(new Tuple<double, double>(this.left, this.top), FSharpList<Tuple<double, double>>.Cons(new Tuple<double, double>(this.right, this.top), FSharpList<Tuple<double, double>>.Cons(new Tuple<double, double>(this.right, this.bottom), FSharpList<Tuple<double, double>>.Empty))));
			}
		}

		public double maxdim
		{
			get
			{
				// On a tie height is returned, which equals width anyway.
				if (width > height)
				{
					return width;
				}
				else
				{
					return height;
				}
			}
		}

		public string makestr
		{
			get
			{
				// Invariant culture keeps '.' as the decimal separator whatever the machine
				// locale.
				return "left:" + left.ToString(CultureInfo.InvariantCulture) + ", right:" + right.ToString(CultureInfo.InvariantCulture) + ", top:" + top.ToString(CultureInfo.InvariantCulture) + ", bottom:" + bottom.ToString(CultureInfo.InvariantCulture);
			}
		}
	}

	[Serializable]
	[AbstractClass]
	[CompilationMapping(SourceConstructFlags.ObjectType)]
	public abstract class CFEngineObjectBase
	{
		internal System.IntPtr m_nthis;

		protected CFEngineObjectBase(System.IntPtr nthis)
		{
			m_nthis = nthis;
		}

		/// <summary>The native object's handle.</summary>
		public System.IntPtr nthis
		{
			get
			{
				return m_nthis;
			}
		}

		/// <summary>
		/// Every type test defaults to false; a derived class overrides the ones that describe it.
		/// </summary>
		public virtual bool KernelObjectExists => false;
		public virtual bool IsCircle => false;
		public virtual bool IsArc => false;
		public virtual bool IsPad => false;
		public virtual bool IsHole => false;
		public virtual bool IsSelfAttribute => false;
		public virtual bool IsVia => false;
		public virtual bool IsTrace => false;
		public virtual bool IsText => false;
		public virtual bool IsFootprint => false;
		public virtual bool IsFootprintOld => false;
		public virtual bool IsFootprintPCB => false;
		public virtual bool IsGroup => false;

		public int CombineSetParamFlags(FSharpList<SetParamFlagEnumB> flags)
		{
			// ORs the flag values together starting from 0, so an empty list gives 0 and repeated
			// flags change nothing; flags valued 1 and 4 would give 5.
			return ListModule.Fold(FSharpFunc<int, FSharpFunc<SetParamFlagEnumB, int>>.FromConverter(result => FSharpFunc<SetParamFlagEnumB, int>.FromConverter(flag => (int)flag | result)), 0, flags);
		}
	}

	/// <summary>solve_error messaging</summary>

	[Serializable]
	[CompilationMapping(SourceConstructFlags.Exception)]
	public class SolveError : Exception, IStructuralEquatable
	{
		internal Unit payload;

		public SolveError(Unit data0)
		{
			this.payload = data0;
		}

		public SolveError()
		{
		}

		[CompilationMapping(SourceConstructFlags.Field, 0)]
		public Unit Data0
		{
			get
			{
				return this.payload;
			}
		}

		protected SolveError(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public override string Message
		{
			get
			{
				// The message is the "%+A" structured rendering of the exception itself.
				return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SolveError, string>>(new PrintfFormat<FSharpFunc<SolveError, string>, Unit, string, string, SolveError>("%+A")).Invoke(this);
			}
		}

		public override int GetHashCode()
		{
			return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
		}

		public virtual int GetHashCode(IEqualityComparer comp)
		{
			if (this != null)
			{
				int result = 0;
				// result is still 0 here, so the shift term adds nothing and the hash is the
				// constant plus the payload's hash.
				result = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, Data0) + ((result << 6) + (result >> 2));
				return result;
			}

			return 0;
		}

		public override bool Equals(object obj)
		{
			Exception exception;
			if ((exception = obj as Exception) != null)
			{
				// Any exception goes to the typed overload; objects that are not exceptions
				// compare unequal.
				return this.Equals(exception);
			}
			else
			{
				return false;
			}
		}

		public bool Equals(Exception obj)
		{
			if (this != null)
			{
				if (obj != null)
				{
					if (obj is SolveError)
					{
						// Only the payload is compared, so message and stack trace play no part in
						// equality.
						return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(Data0, ((SolveError)obj).Data0);
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}

			return obj == null;
		}

		public virtual bool Equals(object obj, IEqualityComparer comp)
		{
			if (this != null)
			{
				Exception exception;
				if ((exception = obj as Exception) != null)
				{
					if (exception is SolveError)
					{
						// Same payload comparison as the typed overload, but through the supplied
						// comparer.
						return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, Data0, ((SolveError)exception).Data0);
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			else
			{
				return obj == null;
			}
		}
	}
}
