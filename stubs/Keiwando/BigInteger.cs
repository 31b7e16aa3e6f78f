// Stand-in for Keiwando's BigInteger: an arbitrary-size whole number. Like the original it is a
// class (the game compares it with null), immutable here: every operator makes a new one. The
// arithmetic is System.Numerics.BigInteger's. == and != compare values and accept null; ToString
// gives plain decimal digits ("-" first when negative).
using System;
using System.Globalization;
using Num = System.Numerics.BigInteger;

namespace Keiwando.BigInteger
{
    public sealed class BigInteger : IComparable, IComparable<BigInteger>, IEquatable<BigInteger>
    {
        readonly Num value;

        public BigInteger() { value = Num.Zero; }
        public BigInteger(long number) { value = number; }
        public BigInteger(ulong number) { value = number; }
        public BigInteger(BigInteger other) { value = other.value; }

        /// <summary>Decimal digits, with an optional leading sign; anything else throws.</summary>
        public BigInteger(string digits) : this(digits, 10) { }

        public BigInteger(string digits, int radix)
        {
            if (digits == null) throw new ArgumentNullException("digits");
            string s = digits.Trim();
            if (radix == 10)
            {
                Num parsed;
                if (!Num.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out parsed))
                    throw new ArgumentException("Invalid string in constructor: " + digits);
                value = parsed;
                return;
            }
            if (radix < 2 || radix > 36) throw new ArgumentException("Radix must be between 2 and 36");
            bool negative = s.StartsWith("-");
            if (negative || s.StartsWith("+")) s = s.Substring(1);
            if (s.Length == 0) throw new ArgumentException("Invalid string in constructor: " + digits);
            Num result = Num.Zero;
            foreach (char c in s.ToUpperInvariant())
            {
                int d = c >= '0' && c <= '9' ? c - '0' : c >= 'A' && c <= 'Z' ? c - 'A' + 10 : 99;
                if (d >= radix) throw new ArgumentException("Invalid string in constructor: " + digits);
                result = result * radix + d;
            }
            value = negative ? -result : result;
        }

        BigInteger(Num value) { this.value = value; }

        // ---------------- Conversions ----------------

        public static implicit operator BigInteger(int value) { return new BigInteger((Num)value); }
        public static implicit operator BigInteger(long value) { return new BigInteger((Num)value); }
        public static implicit operator BigInteger(ulong value) { return new BigInteger((Num)value); }
        public static explicit operator long(BigInteger value) { return (long)value.value; }
        public static explicit operator int(BigInteger value) { return (int)value.value; }

        // ---------------- Arithmetic ----------------

        public static BigInteger operator +(BigInteger a, BigInteger b) { return new BigInteger(a.value + b.value); }
        public static BigInteger operator -(BigInteger a, BigInteger b) { return new BigInteger(a.value - b.value); }
        public static BigInteger operator *(BigInteger a, BigInteger b) { return new BigInteger(a.value * b.value); }
        /// <summary>Whole-number division, rounding toward zero.</summary>
        public static BigInteger operator /(BigInteger a, BigInteger b) { return new BigInteger(Num.Divide(a.value, b.value)); }
        public static BigInteger operator %(BigInteger a, BigInteger b) { return new BigInteger(Num.Remainder(a.value, b.value)); }
        public static BigInteger operator -(BigInteger a) { return new BigInteger(-a.value); }
        public static BigInteger operator ++(BigInteger a) { return new BigInteger(a.value + 1); }
        public static BigInteger operator --(BigInteger a) { return new BigInteger(a.value - 1); }

        public static BigInteger Add(BigInteger a, BigInteger b) { return a + b; }
        public static BigInteger Subtract(BigInteger a, BigInteger b) { return a - b; }
        public static BigInteger Divide(BigInteger a, BigInteger b) { return a / b; }
        public static BigInteger Abs(BigInteger a) { return new BigInteger(Num.Abs(a.value)); }
        public static BigInteger Pow(BigInteger b, BigInteger exponent) { return new BigInteger(Num.Pow(b.value, (int)exponent.value)); }
        public BigInteger Pow(BigInteger exponent) { return Pow(this, exponent); }

        public bool IsZero { get { return value.IsZero; } }

        // ---------------- Comparison ----------------

        public static bool operator ==(BigInteger a, BigInteger b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            return a.value == b.value;
        }
        public static bool operator !=(BigInteger a, BigInteger b) { return !(a == b); }
        public static bool operator <(BigInteger a, BigInteger b) { return a.value < b.value; }
        public static bool operator >(BigInteger a, BigInteger b) { return a.value > b.value; }
        public static bool operator <=(BigInteger a, BigInteger b) { return a.value <= b.value; }
        public static bool operator >=(BigInteger a, BigInteger b) { return a.value >= b.value; }

        public int CompareTo(BigInteger other)
        {
            if (ReferenceEquals(other, null)) return 1;
            return value.CompareTo(other.value);
        }
        public int CompareTo(object obj)
        {
            if (obj == null) return 1;
            var other = obj as BigInteger;
            if (ReferenceEquals(other, null)) throw new ArgumentException("Object is not a BigInteger");
            return CompareTo(other);
        }
        public bool Equals(BigInteger other) { return this == other; }
        public override bool Equals(object obj) { return Equals(obj as BigInteger); }
        public override int GetHashCode() { return value.GetHashCode(); }

        public override string ToString() { return value.ToString("D", CultureInfo.InvariantCulture); }
    }
}
