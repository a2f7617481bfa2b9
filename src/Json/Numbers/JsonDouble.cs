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
        /// Every constructor funnels here, so one instance always holds exactly one double and
        /// never changes after construction.
        /// </summary>
        private double _value;

        public static readonly JsonDouble MaxValue;

        public static readonly JsonDouble MinValue;

        public static readonly JsonDouble Zero;

        public JsonDouble(byte s)
            : this((double)s)
        {
        }

        public JsonDouble(short s)
            : this((double)s)
        {
        }

        public JsonDouble(int s)
            : this((double)s)
        {
        }

        /// <summary>
        /// A long beyond 2^53 loses precision in the cast, so 9007199254740993 is stored as
        /// 9007199254740992.
        /// </summary>
        public JsonDouble(long s)
            : this((double)s)
        {
        }

        public JsonDouble(sbyte s)
            : this((double)s)
        {
        }

        public JsonDouble(ushort s)
            : this((double)s)
        {
        }

        public JsonDouble(uint s)
            : this((double)s)
        {
        }

        public JsonDouble(ulong s)
            : this((double)s)
        {
        }

        public int CompareTo(DoubleValues.IDoubleValue s)
        {
            // A null argument sorts before this instance, so a non-null value compares as larger
            // than null.
            if (s == null) return 1;
            return Value.CompareTo(s.Value);
        }

        public int CompareToJson(JsonDouble s)
        {
            // The cast to JsonDouble sends this comparison through the overloaded operator, which
            // treats null by reference.
            if (s == (JsonDouble)null) return 1;
            return Value.CompareTo(s.Value);
        }

        public int CompareTo(double s) => Value.CompareTo(s);

        public bool Equals(DoubleValues.IDoubleValue s)
        {
            // Equality is exact double equality, so NaN never equals anything, itself included,
            // while 0.0 equals -0.0.
            if (s != null) return Value == s.Value;
            return false;
        }

        public bool EqualsJson(JsonDouble s)
        {
            if (s != (JsonDouble)null) return Value == s.Value;
            return false;
        }

        public bool Equals(double s) => Value == s;

        public override bool Equals(object s)
        {
            if (s == null) return false;
            // Only another JsonDouble can be equal here, even when some other IDoubleValue holds
            // the same number.
            if (s.GetType() != GetType()) return false;
            return EqualsJson((JsonDouble)s);
        }

        public static bool AreEqual(JsonDouble s, JsonDouble ad)
        {
            // The casts to object keep this check off the overloaded operators, which call back
            // into this method.
            if ((object)s == (object)ad) return true;
            if ((object)s == null || (object)ad == null) return false;
            return s.Value == ad.Value;
        }

        public static bool operator ==(JsonDouble s, JsonDouble ad)
        {
            return AreEqual(s, ad);
        }

        public static explicit operator byte(JsonDouble s)
        {
            if (s == (JsonDouble)null) throw new ArgumentNullException();
            // The cast truncates toward zero, so 3.9 becomes 3. Outside the target range the
            // result is unspecified unless the code runs in a checked context.
            return (Byte)s.Value;
        }

        public static explicit operator double(JsonDouble s)
        {
            if (s == (JsonDouble)null) throw new ArgumentNullException();
            return (Double)s.Value;
        }

        public static explicit operator short(JsonDouble s)
        {
            if (s == (JsonDouble)null) throw new ArgumentNullException();
            return (Int16)s.Value;
        }

        public static explicit operator int(JsonDouble s)
        {
            if (s == (JsonDouble)null) throw new ArgumentNullException();
            return (Int32)s.Value;
        }

        public static explicit operator long(JsonDouble s)
        {
            if (s == (JsonDouble)null) throw new ArgumentNullException();
            return (Int64)s.Value;
        }

        public static explicit operator sbyte(JsonDouble s)
        {
            if (s == (JsonDouble)null) throw new ArgumentNullException();
            return (SByte)s.Value;
        }

        public static explicit operator ushort(JsonDouble s)
        {
            if (s == (JsonDouble)null) throw new ArgumentNullException();
            return (UInt16)s.Value;
        }

        public static explicit operator uint(JsonDouble s)
        {
            if (s == (JsonDouble)null) throw new ArgumentNullException();
            return (UInt32)s.Value;
        }

        public static explicit operator ulong(JsonDouble s)
        {
            if (s == (JsonDouble)null) throw new ArgumentNullException();
            // A negative value has no defined ulong result in an unchecked context, so -1.0 does
            // not reliably give 0.
            return (UInt64)s.Value;
        }

        /// <summary>
        /// The JSON null marker becomes a plain null reference, not a JsonDouble instance.
        /// </summary>
        public static implicit operator JsonDouble(Json.Conversion.JsonNull s) => null;

        public static implicit operator JsonDouble(byte s) => new JsonDouble(s);

        public static implicit operator JsonDouble(double s) => new JsonDouble(s);

        public static implicit operator JsonDouble(short s) => new JsonDouble(s);

        public static implicit operator JsonDouble(int s) => new JsonDouble(s);

        public static implicit operator JsonDouble(long s) => new JsonDouble(s);

        public static implicit operator JsonDouble(sbyte s) => new JsonDouble(s);

        public static implicit operator JsonDouble(ushort s) => new JsonDouble(s);

        public static implicit operator JsonDouble(uint s) => new JsonDouble(s);

        public static implicit operator JsonDouble(ulong s) => new JsonDouble(s);

        public static bool operator !=(JsonDouble s, JsonDouble ad) => !AreEqual(s, ad);

        /// <summary>
        /// The hash comes from the double alone, which keeps it consistent with value equality. 0.0
        /// and -0.0 are equal, but they may hash differently.
        /// </summary>
        public override int GetHashCode() => Value.GetHashCode();

        /// <summary>
        /// The invariant culture keeps the decimal separator a dot whatever the user's locale, so
        /// 1.5 is written as "1.5" and not "1,5".
        /// </summary>
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// This overload uses the caller's format and provider, so its output can differ from what
        /// Write emits.
        /// </summary>
        public string ToString(string s, IFormatProvider ad) => Value.ToString(s, ad);

        public override void Write(Json.Writing.IJsonWriter s)
        {
            if (s == null) throw new ArgumentNullException("writer");
            // The writer receives the invariant text, so the output matches ToString() exactly.
            s.WriteValue(ToString());
        }

        public double Value
        {
            get => _value;
        }

        static JsonDouble()
        {
            MaxValue = new JsonDouble(double.MaxValue);
            MinValue = new JsonDouble(double.MinValue);
            Zero = new JsonDouble(0);
        }
    }
}
