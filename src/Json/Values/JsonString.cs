/*
 * Wraps an immutable string as a JSON value, with value equality, ordering and conversions to and
 * from string, and produces its JSON text form. Equality, hashing, the == and != operators and the
 * string cast all come down to the wrapped string, and the operators go through ValueEquals. Write
 * passes the writer the quoted, escaped text from EscapedValue, which builds it once with
 * QuoteAndEscape and caches it in _escapedValue.
 */
#region Using

using System;
using System.Diagnostics;
using System.Text;
using ComparableValues;
using Json.Conversion;
using Json.Writing;
using ValueModel;

#endregion

namespace Json.Values
{
    [Serializable]
    [DebuggerDisplay("{_value}")]
    public sealed partial class JsonString : JsonValueBase, IStringValue, IJsonValue, IEquatable<IStringValue>, IEquatable<string>, IComparable<IStringValue>, IComparable<string>
    {
        /// <summary>
        /// Shared instance that the implicit conversion from string returns for every empty string,
        /// so no new object is allocated for it.
        /// </summary>
        public static readonly JsonString Empty = new JsonString(string.Empty);

        /// <summary>
        /// The characters for which the text module must write the escaped representation
        /// </summary>
        private static readonly char[] EscapeChars = { '"', '/', '\\', '\b', '\f', '\n', '\r', '\t' };

        private readonly string _value;
        /// <summary>
        /// Filled lazily by EscapedValue; null means it has not been computed yet.
        /// </summary>
        private string _escapedValue;

        /// <summary>
        /// This instance sorts after a null argument, because 1 is returned.
        /// </summary>
        public int CompareTo(IStringValue other)
        {
            if (other == null)
                return 1;

            // string.CompareTo compares by the current culture, while the equality members compare
            // ordinally.
            return this.Value.CompareTo(other.Value);
        }

        public int CompareToJson(JsonString other)
        {
            // The object casts make this a reference test, so it does not go through the
            // overloaded == operator.
            if ((object)other == (object)null)
                return 1;

            return this.Value.CompareTo(other.Value);
        }

        public int CompareTo(string other)
        {
            // A null argument yields 1, because string.CompareTo ranks null before any string.
            return this.Value.CompareTo(other);
        }

        public static string QuoteAndEscape(string s)
        {
            if ((object)s == null)
                throw new ArgumentNullException("s");

            // Strings with nothing to escape are only wrapped in quotes, which skips the
            // StringBuilder. For example, abc becomes "abc".
            if (string.Empty.Equals(s) || !NeedsEscaping(s))
                return "\"" + s + "\"";

            int count;

            var sb = new StringBuilder(s.Length);
            var c = "\"";
            sb.Append(c);

            for (count = 0; count < s.Length; count++)
            {
                var ch = s[count];

                switch (ch)
                {
                    case '"':
                        sb.Append("\\\"");
                        break;

                    // The forward slash is escaped too, so a/b is written as a\/b.
                    case '/':
                        sb.Append("\\/");
                        break;

                    case '\b':
                        sb.Append("\\b");
                        break;

                    case '\f':
                        sb.Append("\\f");
                        break;

                    case '\n':
                        sb.Append("\\n");
                        break;

                    case '\r':
                        sb.Append("\\r");
                        break;

                    case '\t':
                        sb.Append("\\t");
                        break;

                    case '\\':
                        sb.Append(@"\\");
                        break;

                    default:
                        if (ch > 127 || ch < ' ')
                            sb.AppendFormat(@"\u{0}", ((int)ch).ToString(@"X4"));
                        else
                            sb.Append(ch);

                        break;
                }
            }

            sb.Append(c);

            return sb.ToString();
        }

        public bool Equals(IStringValue other)
        {
            if (other != null)
                return Equals(other.Value);

            return false;
        }

        public bool EqualsJson(JsonString other)
        {
            // This != goes through ValueEquals, which settles the null case by reference without
            // calling back into this method.
            if (other != (JsonString)null)
                return this.Equals(other.Value);

            return false;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // Only an exact JsonString runtime type can match, so a plain string passed as object
            // is never equal here.
            if (obj.GetType() != this.GetType())
                return false;

            return this.EqualsJson((JsonString)obj);
        }

        public bool Equals(string other)
        {
            return this.Value.Equals(other);
        }

        public static bool ValueEquals(JsonString left, JsonString right)
        {
            var thisVal = left as object;
            var otherVal = right as object;

            // This covers the same instance and the case where both sides are null; after it, a
            // single null side means the values differ.
            if (thisVal == otherVal)
                return true;

            if (thisVal == null)
                return false;

            if (otherVal == null)
                return false;

            // Both casts use the explicit string operator, and string == then compares ordinally.
            return (string)left == (string)right;
        }

        public override int GetHashCode()
        {
            // Hashes the same wrapped string that Equals compares, so equal instances give equal
            // hashes.
            return this.Value.GetHashCode();
        }

        public static bool operator ==(JsonString left, JsonString right)
        {
            return JsonString.ValueEquals(left, right);
        }

        public static explicit operator string(JsonString value)
        {
            // The overloaded == reaches ValueEquals, which returns before casting when one side is
            // null, so this does not loop.
            if (value == (JsonString)null)
                return null;

            return value.Value;
        }

        public static implicit operator JsonString(JsonNull value)
        {
            // A JSON null converts to a null reference, not to a JsonString instance.
            return null;
        }

        public static implicit operator JsonString(string value)
        {
            if ((object)value == null)
                return null;

            if (string.Empty.Equals(value))
                return JsonString.Empty;

            return new JsonString(value);
        }

        public static bool operator !=(JsonString left, JsonString right)
        {
            return !(JsonString.ValueEquals(left, right));
        }

        /// <summary>
        /// Checks for wether a String requires escaping
        /// </summary>
        private static bool NeedsEscaping(string s)
        {
            int i;

            for (i = 0; i < s.Length; i++)
            {
                // A character needs escaping if it is in EscapeChars or lies outside 32 to 127,
                // which is the same set QuoteAndEscape rewrites.
                if (System.Array.IndexOf(JsonString.EscapeChars, s[i]) > -1
                    || s[i] > 127 || s[i] < ' ')
                    return true;
            }

            return false;
        }

        public override string ToString()
        {
            // Returns the raw value without quotes or escapes; EscapedValue gives the JSON text.
            return this.Value;
        }

        public override void Write(IJsonWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");

            // The writer receives text that already carries its quotes and escapes.
            writer.WriteValue(EscapedValue());
        }

        public string EscapedValue()
        {
            // The first call builds and stores the escaped form, and later calls reuse it, which
            // stays correct because _value is readonly.
            if (this._escapedValue == null)
                this._escapedValue = JsonString.QuoteAndEscape(this.Value);

            return this._escapedValue;
        }

        public string Value
        {
            get
            {
                return this._value;
            }
        }
    }
}
