/*
 * Models a closed set of footprint kinds as an immutable tagged value: a private constructor
 * stores the case tag and three fields, and only the static NONE instance and the New factories
 * create values. Equality, hashing, comparison and ToString all read the same four fields, so two
 * values built by the same factory with the same arguments behave as one.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace FENGINE
{
    /// <summary>
    /// The kind of a polar footprint: NONE | IC | DIP | DIODE | TRANSISTOR | ECAP, each case but NONE
    /// carrying (size, is_on_top, is_smd). Equality is structural: same case and same fields.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class FootprintType : IEquatable<FootprintType>, IStructuralEquatable, IComparable
    {
        /// <summary>
        /// Case numbers; they index names and order cases in CompareTo, so NONE sorts before every
        /// other case.
        /// </summary>
        public static class Tags
        {
            public const int NONE = 0;
            public const int IC = 1;
            public const int DIP = 2;
            public const int DIODE = 3;
            public const int TRANSISTOR = 4;
            public const int ECAP = 5;
        }

        /// <summary>
        /// Indexed by _tag, so its order must follow Tags.
        /// </summary>
        private static readonly string[] names = { "NONE", "IC", "DIP", "DIODE", "TRANSISTOR", "ECAP" };

        internal readonly int _tag;
        internal readonly int item1;
        internal readonly bool item2;
        internal readonly bool item3;

        private FootprintType(int tag, int item1, bool item2, bool item3)
        {
            _tag = tag;
            this.item1 = item1;
            this.item2 = item2;
            this.item3 = item3;
        }

        public static FootprintType NONE { get; } = new FootprintType(Tags.NONE, 0, false, false);
        public static FootprintType NewIC(int item1, bool item2, bool item3) => new FootprintType(Tags.IC, item1, item2, item3);
        public static FootprintType NewDIP(int item1, bool item2, bool item3) => new FootprintType(Tags.DIP, item1, item2, item3);
        public static FootprintType NewDIODE(int item1, bool item2, bool item3) => new FootprintType(Tags.DIODE, item1, item2, item3);
        public static FootprintType NewTRANSISTOR(int item1, bool item2, bool item3) => new FootprintType(Tags.TRANSISTOR, item1, item2, item3);
        public static FootprintType NewECAP(int item1, bool item2, bool item3) => new FootprintType(Tags.ECAP, item1, item2, item3);

        public bool Equals(FootprintType obj)
        {
            return obj != null && _tag == obj._tag && item1 == obj.item1 && item2 == obj.item2 && item3 == obj.item3;
        }

        public override bool Equals(object obj) => Equals(obj as FootprintType);

        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as FootprintType);

        /// <summary>
        /// Mixes the tag and size with multiplier 397 in unchecked arithmetic, then the two flags
        /// as bits 1 and 0: NewIC(8, true, false) gives (397 ^ 8) * 397 ^ 2 = 389 * 397 ^ 2 =
        /// 154435.
        /// </summary>
        public override int GetHashCode() => ((_tag * 397 ^ item1) * 397 ^ (item2 ? 2 : 0)) ^ (item3 ? 1 : 0);

        public int GetHashCode(IEqualityComparer comp) => GetHashCode();

        /// <summary>Structural order as an F# union compares: case first, then the fields in turn (the design rule check sorts by type).</summary>
        public int CompareTo(object obj)
        {
            // Throws InvalidCastException when obj is another type, and NullReferenceException
            // when obj is null.
            var other = (FootprintType)obj;
            int c = _tag.CompareTo(other._tag);
            if (c == 0) c = item1.CompareTo(other.item1);
            // Booleans order false before true.
            if (c == 0) c = item2.CompareTo(other.item2);
            if (c == 0) c = item3.CompareTo(other.item3);
            return c;
        }

        public override string ToString()
        {
            // NewDIP(14, true, false) prints as "DIP (14, true, false)".
            return _tag == Tags.NONE ? "NONE" : names[_tag] + " (" + item1 + ", " + (item2 ? "true" : "false") + ", " + (item3 ? "true" : "false") + ")";
        }
    }
}
