/*
 * Wraps a double as a JSON number that can be compared, tested for equality, converted to and from
 * the built-in numeric types, and written to a JSON writer. Every integral constructor and
 * implicit conversion widens its input to double first, so every value lives in the one double
 * field read through Value. Equality, hashing and ordering look only at Value. The == operator is
 * routed through AreEqual, which compares references as objects, so the null checks inside the
 * class do not recurse. Output goes through the invariant-culture ToString before it reaches the
 * writer.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace Json.Numbers
{
    [Serializable, DebuggerDisplay("{_value}")]
    public sealed partial class JsonDouble : Json.Values.JsonValueBase,
                                                            DoubleValues.IDoubleValue,
                                                            ValueModel.IJsonValue,
                                                            IComparable<DoubleValues.IDoubleValue>,
                                                            IEquatable<DoubleValues.IDoubleValue>,
                                                            IComparable<double>,
                                                            IEquatable<double>,
                                                            IFormattable
    {
        /// <summary>
        /// Backing store for Value; every comparison, conversion and output path reads this one
        /// number.
        /// </summary>
        private double _value;

        /// <summary>
        /// Built once in the static constructor, so every reader gets the same shared instance.
        /// </summary>
        public static readonly JsonDouble MaxValue;

        /// <summary>
        /// Holds double.MinValue, the most negative finite double, not the smallest positive one.
        /// </summary>
        public static readonly JsonDouble MinValue;

        public static readonly JsonDouble Zero;

        /// <summary>
        /// Each integral constructor converts its argument to double and hands off to the
        /// double-taking constructor.
        /// </summary>
        public JsonDouble(byte value)
            : this((double)value)
        {
        }

        public JsonDouble(short value)
            : this((double)value)
        {
        }

        public JsonDouble(int value)
            : this((double)value)
        {
        }

        /// <summary>
        /// Values beyond 2^53 can round when widened, e.g. 9007199254740993 is stored as
        /// 9007199254740992.
        /// </summary>
        public JsonDouble(long value)
            : this((double)value)
        {
        }

        public JsonDouble(sbyte value)
            : this((double)value)
        {
        }

        public JsonDouble(ushort value)
            : this((double)value)
        {
        }

        public JsonDouble(uint value)
            : this((double)value)
        {
        }

        /// <summary>
        /// ulong.MaxValue rounds up to exactly 2^64 as a double, so it does not survive a round
        /// trip back to ulong.
        /// </summary>
        public JsonDouble(ulong value)
            : this((double)value)
        {
        }

        public int CompareTo(DoubleValues.IDoubleValue other)
        {
            // A null argument sorts before this instance, so a non-null value compares as larger
            // than null.
            if (other == null) return 1;
            // double.CompareTo orders NaN below every other value and equal to itself, so sorting
            // never fails on NaN.
            return Value.CompareTo(other.Value);
        }

        public int CompareToJson(JsonDouble other)
        {
            // The cast null goes through the overloaded ==, which compares references via object
            // casts, so this check does not recurse.
            if (other == (JsonDouble)null) return 1;
            return Value.CompareTo(other.Value);
        }

        public int CompareTo(double other) => Value.CompareTo(other);

        public bool Equals(DoubleValues.IDoubleValue other)
        {
            // Any IDoubleValue implementation can match, whatever its concrete class, as long as
            // the numbers compare equal.
            if (other != null) return Value == other.Value;
            return false;
        }

        public bool EqualsJson(JsonDouble other)
        {
            if (other != (JsonDouble)null) return Value == other.Value;
            return false;
        }

        public bool Equals(double other) => Value == other;

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            // Requires the exact runtime type, so a boxed double or another IDoubleValue class
            // returns false here even when the numbers match.
            if (obj.GetType() != GetType()) return false;
            return EqualsJson((JsonDouble)obj);
        }

        public static bool AreEqual(JsonDouble left, JsonDouble right)
        {
            // Casting to object forces a reference comparison; without it this line would call the
            // overloaded == and recurse. Two nulls count as equal.
            if ((object)left == (object)right) return true;
            // Exactly one null side makes the pair unequal.
            if ((object)left == null || (object)right == null) return false;
            return left.Value == right.Value;
        }

        public static bool operator ==(JsonDouble left, JsonDouble right)
        {
            return AreEqual(left, right);
        }

        public static explicit operator byte(JsonDouble value)
        {
            // A null wrapper throws here rather than producing a default number.
            if (value == (JsonDouble)null) throw new ArgumentNullException();
            // Each integral conversion below is unchecked and drops the fraction toward zero, e.g.
            // 2.9 becomes 2.
            return (Byte)value.Value;
        }

        public static explicit operator double(JsonDouble value)
        {
            if (value == (JsonDouble)null) throw new ArgumentNullException();
            return value.Value;
        }

        public static explicit operator short(JsonDouble value)
        {
            if (value == (JsonDouble)null) throw new ArgumentNullException();
            return (Int16)value.Value;
        }

        public static explicit operator int(JsonDouble value)
        {
            if (value == (JsonDouble)null) throw new ArgumentNullException();
            return (Int32)value.Value;
        }

        public static explicit operator long(JsonDouble value)
        {
            if (value == (JsonDouble)null) throw new ArgumentNullException();
            return (Int64)value.Value;
        }

        public static explicit operator sbyte(JsonDouble value)
        {
            if (value == (JsonDouble)null) throw new ArgumentNullException();
            return (SByte)value.Value;
        }

        public static explicit operator ushort(JsonDouble value)
        {
            if (value == (JsonDouble)null) throw new ArgumentNullException();
            return (UInt16)value.Value;
        }

        public static explicit operator uint(JsonDouble value)
        {
            if (value == (JsonDouble)null) throw new ArgumentNullException();
            return (UInt32)value.Value;
        }

        public static explicit operator ulong(JsonDouble value)
        {
            if (value == (JsonDouble)null) throw new ArgumentNullException();
            return (UInt64)value.Value;
        }

        /// <summary>
        /// The JsonNull marker converts to a plain null reference, not to an instance.
        /// </summary>
        public static implicit operator JsonDouble(Json.Conversion.JsonNull value) => null;

        public static implicit operator JsonDouble(byte value) => new JsonDouble(value);

        public static implicit operator JsonDouble(double value) => new JsonDouble(value);

        public static implicit operator JsonDouble(short value) => new JsonDouble(value);

        public static implicit operator JsonDouble(int value) => new JsonDouble(value);

        public static implicit operator JsonDouble(long value) => new JsonDouble(value);

        public static implicit operator JsonDouble(sbyte value) => new JsonDouble(value);

        public static implicit operator JsonDouble(ushort value) => new JsonDouble(value);

        public static implicit operator JsonDouble(uint value) => new JsonDouble(value);

        public static implicit operator JsonDouble(ulong value) => new JsonDouble(value);

        public static bool operator !=(JsonDouble left, JsonDouble right) => !AreEqual(left, right);

        /// <summary>
        /// Hashes only the number, so it follows the value-based equality above.
        /// </summary>
        public override int GetHashCode() => Value.GetHashCode();

        /// <summary>
        /// The invariant culture keeps '.' as the decimal separator, so 1.5 prints as "1.5" under
        /// any thread culture; Write depends on this.
        /// </summary>
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Uses the caller's format and provider, so its text can differ from ToString() and from
        /// what Write emits.
        /// </summary>
        public string ToString(string format, IFormatProvider provider) => Value.ToString(format, provider);

        public override void Write(Json.Writing.IJsonWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            // The writer receives the invariant-culture text, not the double itself.
            writer.WriteValue(ToString());
        }

        public double Value
        {
            get => _value;
        }

        /// <summary>
        /// Runs once before the type is first used, so all three shared instances exist before any
        /// static field is read.
        /// </summary>
        static JsonDouble()
        {
            MaxValue = new JsonDouble(double.MaxValue);
            MinValue = new JsonDouble(double.MinValue);
            // The int 0 goes through the int constructor and is stored as 0.0.
            Zero = new JsonDouble(0);
        }
    }
}
