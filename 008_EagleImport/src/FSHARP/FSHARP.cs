/*
 * Defines two immutable F#-style record types: Rect, with four double edges, and Point, with two
 * double coordinates, each also carrying an Initialized flag. Both implement structural equality,
 * ordering and hashing field by field through the F# core runtime, so instances can serve as
 * dictionary keys, set members or sort keys. Comparison and equality walk the fields in
 * declaration order and stop at the first difference, while hashing folds them in reverse order.
 * ToString hands off to F# structured printing. Neither type has mutators, so a value built by the
 * constructor keeps its fields for its whole lifetime.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace FSHARP
{
    /// <summary>
    /// Holds four edges plus a flag. The flag takes part in equality, ordering and hashing, so two
    /// rectangles with the same edges but different flags are neither equal nor tied when sorted.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Rect : IEquatable<Rect>, IStructuralEquatable, IComparable<Rect>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// These backing fields are readonly and assigned only in the constructor; the lowercase
        /// properties below are the public way to read them.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double LeftEdge;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double RightEdge;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double TopEdge;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double BottomEdge;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly bool InitializedFlag;

        /// <summary>
        /// The CompilationMapping index is the F# record field position. It matches both the
        /// constructor parameter order and the order used by comparison and equality.
        /// </summary>
        [DebuggerNonUserCode, CompilationMapping(SourceConstructFlags.Field, 0)]
        public double left
        {
            get
            {
                return this.LeftEdge;
            }
        }

        [DebuggerNonUserCode, CompilationMapping(SourceConstructFlags.Field, 1)]
        public double right
        {
            get
            {
                return this.RightEdge;
            }
        }

        [DebuggerNonUserCode, CompilationMapping(SourceConstructFlags.Field, 2)]
        public double top
        {
            get
            {
                return this.TopEdge;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3), DebuggerNonUserCode]
        public double bottom
        {
            get
            {
                return this.BottomEdge;
            }
        }

        /// <summary>
        /// Reports the flag given at construction. Nothing in this type checks it, so a Rect built
        /// with false still exposes whatever edge values were passed in.
        /// </summary>
        [DebuggerNonUserCode, CompilationMapping(SourceConstructFlags.Field, 4)]
        public bool Initialized
        {
            get
            {
                return this.InitializedFlag;
            }
        }

        /// <summary>
        /// Arguments go left, right, top, bottom, not left, top, right, bottom. For example, new
        /// Rect(0, 100, 0, 50, true) sets right to 100 and top to 0. Values are stored without
        /// validation, so right may be less than left and NaN is kept as given.
        /// </summary>
        public Rect(double left, double right, double top, double bottom, bool initialized)
        {
            this.LeftEdge = left;
            this.RightEdge = right;
            this.TopEdge = top;
            this.BottomEdge = bottom;
            this.InitializedFlag = initialized;
        }

        /// <summary>
        /// The %+A format prints the record with its field names and values using F# structured
        /// formatting. The format object is rebuilt on every call.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Rect, string>>(new PrintfFormat<FSharpFunc<Rect, string>, Unit, string, string, Rect>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders lexicographically by left, then right, top and bottom, and finally the flag. The
        /// first nonzero field result is returned unchanged rather than normalized to -1 or 1. For
        /// example, left 0 against left 1 returns a negative value without looking at the other
        /// edges. A null argument sorts below any instance, so comparing against null gives 1.
        /// </summary>
        public int CompareTo(Rect obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int leftOrder;
                    leftOrder = LanguagePrimitives.GenericComparer.Compare(this.LeftEdge, obj.LeftEdge);
                    if (leftOrder < 0)
                    {
                        return leftOrder;
                    }
                    if (leftOrder > 0)
                    {
                        return leftOrder;
                    }

                    int rightOrder;
                    rightOrder = LanguagePrimitives.GenericComparer.Compare(this.RightEdge, obj.RightEdge);
                    if (rightOrder < 0)
                    {
                        return rightOrder;
                    }
                    if (rightOrder > 0)
                    {
                        return rightOrder;
                    }
                    int topOrder;
                    topOrder = LanguagePrimitives.GenericComparer.Compare(this.TopEdge, obj.TopEdge);
                    if (topOrder < 0)
                    {
                        return topOrder;
                    }
                    if (topOrder > 0)
                    {
                        return topOrder;
                    }

                    int bottomOrder;
                    bottomOrder = LanguagePrimitives.GenericComparer.Compare(this.BottomEdge, obj.BottomEdge);
                    if (bottomOrder < 0)
                    {
                        return bottomOrder;
                    }
                    if (bottomOrder > 0)
                    {
                        return bottomOrder;
                    }

                    // All four edges tie, so the flag decides. False orders before true, so a Rect
                    // with the flag unset sorts ahead of one with the same edges and the flag set.
                    return LanguagePrimitives.GenericComparer.Compare(this.InitializedFlag, obj.InitializedFlag);
                }
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The direct cast means a non-null argument of another type throws InvalidCastException. A
        /// null argument casts cleanly and reaches the null rule in CompareTo(Rect).
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((Rect)obj);
        }

        /// <summary>
        /// Uses the same field order as CompareTo(Rect), but each field is boxed and compared with
        /// the caller's comparer, so the caller decides how doubles and booleans are ordered.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // Unlike Equals(object, IEqualityComparer), this cast throws for a non-Rect argument
            // instead of returning a result.
            Rect rect = (Rect)obj;
            if (this != null)
            {
                if (rect != null)
                {
                    int leftOrder;
                    leftOrder = comp.Compare(this.LeftEdge, rect.LeftEdge);
                    if (leftOrder < 0)
                    {
                        return leftOrder;
                    }
                    if (leftOrder > 0)
                    {
                        return leftOrder;
                    }

                    int rightOrder;
                    rightOrder = comp.Compare(this.RightEdge, rect.RightEdge);
                    if (rightOrder < 0)
                    {
                        return rightOrder;
                    }
                    if (rightOrder > 0)
                    {
                        return rightOrder;
                    }
                    int topOrder;
                    topOrder = comp.Compare(this.TopEdge, rect.TopEdge);
                    if (topOrder < 0)
                    {
                        return topOrder;
                    }
                    if (topOrder > 0)
                    {
                        return topOrder;
                    }

                    int bottomOrder;
                    bottomOrder = comp.Compare(this.BottomEdge, rect.BottomEdge);
                    if (bottomOrder < 0)
                    {
                        return bottomOrder;
                    }
                    if (bottomOrder > 0)
                    {
                        return bottomOrder;
                    }

                    return comp.Compare(this.InitializedFlag, rect.InitializedFlag);
                }
                return 1;
            }
            if (rect != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Hashes each field with the supplied comparer, so two records that are equal field by
        /// field under that same comparer produce the same hash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int hash;
                hash = 0;
                // Fields are folded in reverse declaration order, so LeftEdge is mixed in last.
                // Each step adds the constant, the field hash and (hash << 6) + (hash >> 2); with
                // hash = 4 that tail is 256 + 1 = 257. Overflow wraps silently, and >> is an
                // arithmetic shift, so a negative hash stays negative.
                hash = (-1640531527 + comp.GetHashCode(this.InitializedFlag) + ((hash << 6) + (hash >> 2)));

                hash = (-1640531527 + comp.GetHashCode(this.BottomEdge) + ((hash << 6) + (hash >> 2)));

                hash = (-1640531527 + comp.GetHashCode(this.TopEdge) + ((hash << 6) + (hash >> 2)));

                hash = (-1640531527 + comp.GetHashCode(this.RightEdge) + ((hash << 6) + (hash >> 2)));

                return -1640531527 + comp.GetHashCode(this.LeftEdge) + ((hash << 6) + (hash >> 2));
            }
            return 0;
        }

        /// <summary>
        /// Goes through GetHashCode(IEqualityComparer) with the F# generic equality comparer, so
        /// both hash paths share one fold.
        /// </summary>
        public override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// The as cast makes a null or non-Rect argument return false instead of throwing. Fields
        /// are checked in declaration order, and the first mismatch ends the check.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                Rect rect;
                rect = (obj as Rect);
                if (rect != null)
                {
                    if (comp.Equals(this.LeftEdge, rect.LeftEdge))
                    {
                        if (comp.Equals(this.RightEdge, rect.RightEdge))
                        {
                            if (comp.Equals(this.TopEdge, rect.TopEdge))
                            {
                                if (comp.Equals(this.BottomEdge, rect.BottomEdge))
                                {
                                    return comp.Equals(this.InitializedFlag, rect.InitializedFlag);
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Compares edges with ==, so under IEEE rules an edge holding NaN never matches, even
        /// against the same instance's value, while 0.0 and -0.0 count as equal.
        /// </summary>
        public bool Equals(Rect obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.LeftEdge == obj.LeftEdge)
                    {
                        if (this.RightEdge == obj.RightEdge)
                        {
                            if (this.TopEdge == obj.TopEdge)
                            {
                                if (this.BottomEdge == obj.BottomEdge)
                                {
                                    return this.InitializedFlag == obj.InitializedFlag;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// Any argument that is not a Rect, including null, yields false. Otherwise the call defers
        /// to the typed Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            Rect rect;
            rect = (obj as Rect);
            if (rect != null)
            {
                return this.Equals(rect);
            }
            return false;
        }
    }


    /// <summary>
    /// Pairs an x and a y coordinate with the same kind of Initialized flag as Rect. Its members
    /// follow the same pattern, with two value fields instead of four.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Point : IEquatable<Point>, IStructuralEquatable, IComparable<Point>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double CoordX;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double CoordY;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly bool InitializedFlag;

        /// <summary>
        /// The field index fixes x as first, so x leads both ordering and equality checks.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0), DebuggerNonUserCode]
        public double x
        {
            get
            {
                return this.CoordX;
            }
        }

        [DebuggerNonUserCode, CompilationMapping(SourceConstructFlags.Field, 1)]
        public double y
        {
            get
            {
                return this.CoordY;
            }
        }

        [DebuggerNonUserCode, CompilationMapping(SourceConstructFlags.Field, 2)]
        public bool Initialized
        {
            get
            {
                return this.InitializedFlag;
            }
        }

        /// <summary>
        /// Stores the arguments as given, in x, y, flag order, without validation.
        /// </summary>
        public Point(double x, double y, bool initialized)
        {
            this.CoordX = x;
            this.CoordY = y;
            this.InitializedFlag = initialized;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Point, string>>(new PrintfFormat<FSharpFunc<Point, string>, Unit, string, string, Point>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by x, then y, then the flag. For example, (1, 5) against (1, 3) ties on x and
        /// returns the positive y result. A null argument returns 1, and false sorts before true
        /// when both coordinates tie.
        /// </summary>
        public int CompareTo(Point obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int xOrder;
                    xOrder = LanguagePrimitives.GenericComparer.Compare(this.CoordX, obj.CoordX);
                    if (xOrder < 0)
                    {
                        return xOrder;
                    }
                    if (xOrder > 0)
                    {
                        return xOrder;
                    }

                    int yOrder;
                    yOrder = LanguagePrimitives.GenericComparer.Compare(this.CoordY, obj.CoordY);
                    if (yOrder < 0)
                    {
                        return yOrder;
                    }
                    if (yOrder > 0)
                    {
                        return yOrder;
                    }


                    return LanguagePrimitives.GenericComparer.Compare(this.InitializedFlag, obj.InitializedFlag);
                }
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// A non-Point argument throws InvalidCastException here, while null reaches the null rule
        /// of CompareTo(Point).
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((Point)obj);
        }

        /// <summary>
        /// Same field order as CompareTo(Point), but each boxed field goes through the caller's
        /// comparer.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            Point point = (Point)obj;
            if (this != null)
            {
                if (point != null)
                {
                    int xOrder;
                    xOrder = comp.Compare(this.CoordX, point.CoordX);
                    if (xOrder < 0)
                    {
                        return xOrder;
                    }
                    if (xOrder > 0)
                    {
                        return xOrder;
                    }

                    int yOrder;
                    yOrder = comp.Compare(this.CoordY, point.CoordY);
                    if (yOrder < 0)
                    {
                        return yOrder;
                    }
                    if (yOrder > 0)
                    {
                        return yOrder;
                    }
                    return comp.Compare(this.InitializedFlag, point.InitializedFlag);
                }
                return 1;
            }
            if (point != null)
            {
                return -1;
            }
            return 0;
        }



        /// <summary>
        /// Folds the flag first, then y, then x. Because hash starts at 0, the first step's shift
        /// tail is 0, so after that step hash is just the constant plus the flag's hash. That value
        /// is then mixed into the y step and finally the x step. Overflow wraps as in Rect.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int hash;
                hash = 0;
                hash = (-1640531527 + comp.GetHashCode(this.InitializedFlag) + ((hash << 6) + (hash >> 2)));

                hash = (-1640531527 + comp.GetHashCode(this.CoordY) + ((hash << 6) + (hash >> 2)));

                return -1640531527 + comp.GetHashCode(this.CoordX) + ((hash << 6) + (hash >> 2));
            }
            return 0;
        }

        /// <summary>
        /// Uses the F# generic equality comparer, so both hash paths share the same fold.
        /// </summary>
        public override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Returns false for null or non-Point arguments and stops at the first coordinate that
        /// differs under the supplied comparer.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                Point point;
                point = (obj as Point);
                if (point != null)
                {
                    if (comp.Equals(this.CoordX, point.CoordX))
                    {
                        if (comp.Equals(this.CoordY, point.CoordY))
                        {
                            return comp.Equals(this.InitializedFlag, point.InitializedFlag);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Uses == on the doubles, so a NaN coordinate never matches, and 0.0 equals -0.0.
        /// </summary>
        public bool Equals(Point obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.CoordX == obj.CoordX)
                    {
                        if (this.CoordY == obj.CoordY)
                        {
                            return this.InitializedFlag == obj.InitializedFlag;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// Null or any non-Point argument gives false. Otherwise the call defers to the typed
        /// Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            Point point;
            point = (obj as Point);
            if (point != null)
            {
                return this.Equals(point);
            }
            return false;
        }
    }
}
